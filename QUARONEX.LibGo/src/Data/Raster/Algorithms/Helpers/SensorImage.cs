/*
 * Plain holder pairing an image's name and file path with its solar zenith angle and the
 * SensorInfo describing its bands.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public class SensorImage
{
    public string Name;
    public string FilePath;
    public double SolarZenit;
    public SensorInfo SensorInfo;

    public SensorImage(string name, string filepath, double solarZenitAngle, SensorInfo sensorInformation)
    {
        this.Name = name;
        this.FilePath = filepath;
        this.SolarZenit = solarZenitAngle;
        this.SensorInfo = sensorInformation;
    }
}
