namespace OSGeo.GDAL
{
}
