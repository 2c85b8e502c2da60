/*
 * Field type codes that must keep these native numbers; OFTMaxType equals OFTInteger64List at 13,
 * marking the highest code rather than another type.
 */
namespace OSGeo.OGR
{
    public enum OGRFieldType
    {
        OFTInteger = 0,
        OFTIntegerList = 1,
        OFTReal = 2,
        OFTRealList = 3,
        OFTString = 4,
        OFTStringList = 5,
        OFTWideString = 6,
        OFTWideStringList = 7,
        OFTBinary = 8,
        OFTDate = 9,
        OFTTime = 10,
        OFTDateTime = 11,
        OFTInteger64 = 12,
        OFTInteger64List = 13,
        OFTMaxType = 13
    }
}
