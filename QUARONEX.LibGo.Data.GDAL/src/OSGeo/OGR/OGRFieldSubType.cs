/*
 * OFSTMaxSubType and OFSTUUID both equal 5, so a switch can label only one of them.
 */
namespace OSGeo.OGR
{
    public enum OGRFieldSubType
    {
        OFSTNone = 0,
        OFSTBoolean = 1,
        OFSTInt16 = 2,
        OFSTFloat32 = 3,
        OFSTJSON = 4,
        OFSTMaxSubType = 5,
        OFSTUUID = 5
    }
}
