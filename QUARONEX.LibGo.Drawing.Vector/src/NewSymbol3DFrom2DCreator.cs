using System.Collections.Generic;
using System.Drawing;
using System.Numerics;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// Класс, создающий трёхмерные составляющие символа (материал, 3D линию и 3D точку) по его
/// двухмерным настройкам. Созданные объекты кэшируются по цвету и используются повторно.
/// <para>Общие параметры задаются в конструкторе. Они влияют на все создаваемые 3D-объекты.
/// Если нужны разные - создаём несколько экземпляров.</para>
/// </summary>
public class NewSymbol3DFrom2DCreator
{
    /// <summary>
    /// Использовать цвет линии в качестве цвета материала.
    /// </summary>
    private readonly bool useLineColorForMaterial;
    /// <summary>
    /// Форма рисования 3D точек. На конфигурацию может влиять так же sizeUnit.
    /// </summary>
    private readonly PointType pointType;
    /// <summary>
    /// Единица измерения размеров 3D линий и точек.
    /// </summary>
    private readonly SizeUnit sizeUnit;
    /// <summary>
    /// размер трёхмерных элементов в метрах. Линии и точки.
    /// </summary>
    private readonly float sizeMeter;
    /// <summary>
    /// размер трёхмерных элементов в единицах сцены. Линии и точки.
    /// </summary>
    private readonly float sizeScene;
    /// <summary>
    /// Затенять объекты или нет. Материал, точки и линии.
    /// </summary>
    private readonly bool shading;
    /// <summary>
    /// Шероховатость материала. Точки и линии.
    /// </summary>
    private readonly float roughness;
    /// <summary>
    /// Металличность материала. Точки и линии.
    /// </summary>
    private readonly float metallic;

    /// <summary>
    /// Each cache is keyed by colour only, so two symbols with the same colour share one instance.
    /// Settings fixed in the constructor apply to every cached entry, which is why one creator
    /// serves only one set of settings.
    /// </summary>
    private readonly Dictionary<Color, Material3D> materialCache = [];
    private readonly Dictionary<Color, LineSymbol3D> lineSymbol3DCache = [];
    private readonly Dictionary<Color, MultiPointSymbol3D> pointSymbol3DCache = [];

    /// <summary>
    /// Конструктор класса, создающая экземпляр класса. 
    /// </summary>
    /// <param name="useLineColorForMaterial">
    /// Использовать цвет линии в качестве цвета материала.
    /// </param>
    /// <param name="pointType">
    /// Форма рисования 3D точек. На конфигурацию может влиять так же sizeUnit.
    /// </param>
    /// <param name="sizeUnit">
    /// Единица измерения размеров 3D линий и точек.
    /// </param>
    /// <param name="sizeMeter">
    /// размер трёхмерных элементов в метрах. Линии и точки.
    /// </param>
    /// <param name="sizeScene">
    /// размер трёхмерных элементов в единицах сцены. Линии и точки.
    /// </param>
    /// <param name="shading">
    /// Затенять объекты или нет. Материал, точки и линии.
    /// </param>
    /// <param name="roughness">
    /// Шероховатость материала. Точки и линии.
    /// </param>
    /// <param name="metallic">
    /// Металличность материала. Точки и линии.
    /// </param>
    public NewSymbol3DFrom2DCreator(bool useLineColorForMaterial, PointType pointType, SizeUnit sizeUnit,
        float sizeMeter, float sizeScene, bool shading, float roughness, float metallic)
    {
        // Values are stored once and never change, so objects already in the caches stay
        // consistent with later calls.
        this.useLineColorForMaterial = useLineColorForMaterial;
        this.pointType = pointType;
        this.sizeUnit = sizeUnit;
        this.sizeMeter = sizeMeter;
        this.sizeScene = sizeScene;
        this.shading = shading;
        this.roughness = roughness;
        this.metallic = metallic;
    }


    /// <summary>
    /// Преобразовывает заданный символ в 2D в символ в 3D.
    /// </summary>
    /// <param name="symbology">Двухмерный символ.</param>
    public void CreateNewSymb3DFrom2D(Symbology symbology)
    {
        // The line colour drives the 3D line and the 3D point. The material takes the line colour
        // or the fill colour, depending on useLineColorForMaterial.
        Color lineColor = symbology.LinePen.GetMainColor();
        Color materialColor = useLineColorForMaterial
            ? lineColor
            : symbology.FillBrush.GetMainColor();

        #region Материал

        // On a cache miss one material is built and stored. Later symbols with an equal colour,
        // including alpha, get the same object.
        if (!materialCache.TryGetValue(materialColor, out Material3D? material3D))
        {
            // Opacity comes from the colour's alpha channel. For example, A = 128 gives 128 / 255
            // ≈ 0.5, blended.
            material3D = Material3D.Create("Color", null, 30, 60, null, 2,
                null, Material3D.DefaultAlbedoFactor, materialColor,
                null, TextureChannel.Red,
                1, materialColor.A / 255.0f, TextureAlphaMode.Blend, 0.5f,
                null, Material3D.DefaultEmissiveFactor, Material3D.DefaultEmissiveColor,
                shading,
                true,
                null, TextureChannel.Red, 1,
                null, TextureChannel.Red, 1,
                roughness,
                null, TextureChannel.Red, 1,
                metallic,
                null, NormalMapConvention.DirectX, 1,
                TextureScaleUnit.KeepAspectRatio, 10,
                1, TextureScaleUnit.Meter, 10,
                1, 0);
            materialCache.Add(materialColor, material3D);
        }
        
        // The top and side surfaces share one material object, so an edit to one shows on both.
        symbology.TopMaterial3D = material3D;
        symbology.SideMaterial3D = material3D;
        #endregion
        
        #region 3D Линия

        // The line cache is keyed by the line colour, even when the material uses the fill colour.
        if (!lineSymbol3DCache.TryGetValue(lineColor, out LineSymbol3D? lineSymbol3D))
        {
            // Pixel sizing draws a flat strip. Any other unit draws a tube and is passed on as
            // meters.
            lineSymbol3D = LineSymbol3D.Create("Color", null, 30, 30, null, 2,
                sizeUnit == SizeUnit.Pixel ? LineSymbol3DStyle.Strip : LineSymbol3DStyle.Tube,
                lineColor, roughness, metallic,
                sizeUnit == SizeUnit.Pixel ? SizeUnit.Pixel : SizeUnit.Meter, sizeMeter, sizeScene,
                shading, true);
            lineSymbol3DCache.Add(lineColor, lineSymbol3D);
        }
        
        symbology.LineSymbol3D = lineSymbol3D;
        #endregion
        
        #region 3D Точка

        // Points reuse the line colour, so their cache key matches the line cache.
        if (!pointSymbol3DCache.TryGetValue(lineColor, out MultiPointSymbol3D? multiPointSymbol3D))
        {
            // In pixel mode the point is always an unshaded sphere, ignoring pointType and
            // shading. Otherwise both settings are used.
            if (sizeUnit == SizeUnit.Pixel)
                multiPointSymbol3D = MultiPointSymbol3D.Create("Color", null, 30, 30,
                    new PointSymbol3D[]
                    {
                        SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, sizeUnit,
                            2 * sizeMeter, 2 * sizeScene, 6, 0, 0, false, true, PointType.Sphere, lineColor,
                            roughness, metallic)
                    });
            else
                multiPointSymbol3D = MultiPointSymbol3D.Create("Color", null, 30, 30,
                    new PointSymbol3D[]
                    {
                        SimplePointSymbol3D.Create(Vector3.Zero, Vector3.One, Vector3.Zero, sizeUnit,
                            2 * sizeMeter, 2 * sizeScene, 6, 0, 0, shading, true, pointType, lineColor,
                            roughness, metallic)
                    });
            pointSymbol3DCache.Add(lineColor, multiPointSymbol3D);
        }

        // Size is twice the line size. For example, sizeMeter = 0.5 gives a 1 m point.
        symbology.PointSymbol3D = multiPointSymbol3D;
        #endregion
    }
}
