namespace QUARONEX.LibGo.Data;

using System;
using System.Globalization;
using System.Resources;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal class ResLocalizedPolygonExtraction
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal ResLocalizedPolygonExtraction()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                global::System.Resources.ResourceManager temp =
                    new global::System.Resources.ResourceManager("QUARONEX.LibGo.Data.ResLocalizedPolygonExtraction", typeof(ResLocalizedPolygonExtraction).Assembly);
                resourceMan = temp;
            }

            return resourceMan;
        }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
        get { return resourceCulture; }
        set { resourceCulture = value; }
    }

    /// <summary>
    /// Looks up a localized string similar to The bands to be used for seeding and growing separated by commas..
    /// </summary>
    internal static string Bands_Description
    {
        get { return ResourceManager.GetString("Bands_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Bands.
    /// </summary>
    internal static string Bands_DisplayName
    {
        get { return ResourceManager.GetString("Bands_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Sets the amount by which the minimum size of polygons gets increased before growing. A higher number will cause larger polygons and fewer small holes. Increase this number to see fewer small polygons.
    ///NOTE: This factor gets applied to MinHoleFactor and MinPolyFactor..
    /// </summary>
    internal static string BufferFactor_Description
    {
        get { return ResourceManager.GetString("BufferFactor_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Buffer Factor.
    /// </summary>
    internal static string BufferFactor_DisplayName
    {
        get { return ResourceManager.GetString("BufferFactor_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Growing.
    /// </summary>
    internal static string Category_Growing
    {
        get { return ResourceManager.GetString("Category_Growing", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Polygons.
    /// </summary>
    internal static string Category_Polygons
    {
        get { return ResourceManager.GetString("Category_Polygons", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Raster Filtering.
    /// </summary>
    internal static string Category_Raster_Filtering
    {
        get { return ResourceManager.GetString("Category_Raster_Filtering", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Seeding.
    /// </summary>
    internal static string Category_Seeding
    {
        get { return ResourceManager.GetString("Category_Seeding", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Works in raster units like seeding point in grid coordinates. The result polygon will have uneven borders that adapt to the grid. The structure polygons will then be splined independently by their cell size..
    /// </summary>
    internal static string Cellsize_Description
    {
        get { return ResourceManager.GetString("Cellsize_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Cellsize.
    /// </summary>
    internal static string Cellsize_DisplayName
    {
        get { return ResourceManager.GetString("Cellsize_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Class equality ( ==, &gt;, &lt; ).
    /// </summary>
    internal static string Filter_Description
    {
        get { return ResourceManager.GetString("Filter_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Filter.
    /// </summary>
    internal static string Filter_DisplayName
    {
        get { return ResourceManager.GetString("Filter_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Which raster to use.
    /// </summary>
    internal static string FilterRaster_Description
    {
        get { return ResourceManager.GetString("FilterRaster_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Filter Raster.
    /// </summary>
    internal static string FilterRaster_DisplayName
    {
        get { return ResourceManager.GetString("FilterRaster_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Minimum or maximum distance between neighbour seeding points..
    /// </summary>
    internal static string FilterSize_Description
    {
        get { return ResourceManager.GetString("FilterSize_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Filter Size.
    /// </summary>
    internal static string FilterSize_DisplayName
    {
        get { return ResourceManager.GetString("FilterSize_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Which raster to use.
    /// </summary>
    internal static string FilterType_Description
    {
        get { return ResourceManager.GetString("FilterType_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Filter Type.
    /// </summary>
    internal static string FilterType_DisplayName
    {
        get { return ResourceManager.GetString("FilterType_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Generalizes the polygons before growing. A higher number results in slightly shrinking polygons..
    /// </summary>
    internal static string GeneralizeFactor_Description
    {
        get { return ResourceManager.GetString("GeneralizeFactor_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Generalize Factor.
    /// </summary>
    internal static string GeneralizeFactor_DisplayName
    {
        get { return ResourceManager.GetString("GeneralizeFactor_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Controls when the growing stops. A higher number will result in more polygons and a higher probability of leakage, a lower number will cause the grown polygons to shrink..
    /// </summary>
    internal static string GlobalGrowTolerance_Description
    {
        get { return ResourceManager.GetString("GlobalGrowTolerance_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Global Growing Tolerance.
    /// </summary>
    internal static string GlobalGrowTolerance_DisplayName
    {
        get { return ResourceManager.GetString("GlobalGrowTolerance_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Try to remove holes and stop growing as soon as a polygon gets too small (meaning 75% holes). No further polygons will be extracted. Processing stops as soon as all seeded points get to small..
    /// </summary>
    internal static string GrowGlobal_Description
    {
        get { return ResourceManager.GetString("GrowGlobal_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Grow Globally.
    /// </summary>
    internal static string GrowGlobal_DisplayName
    {
        get { return ResourceManager.GetString("GrowGlobal_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Enable this option if you want to minimize empty spaces in areas with noise that is not optimally filterable (eg. areas without grass here in the example). Leaving this option disabled due to the global holes won&apos;t work would be the alternative: The result looks like &quot;donuts&quot; / many holes in regions that lack optimal filter results..
    /// </summary>
    internal static string GrowLocal_Description
    {
        get { return ResourceManager.GetString("GrowLocal_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Grow Locally ( on front - no donuts ).
    /// </summary>
    internal static string GrowLocal_DisplayName
    {
        get { return ResourceManager.GetString("GrowLocal_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Sets a relative (Normalized) or an absolute mode for the input, seed and grow tolerances. An absolute mode is useful when a specific value is known..
    /// </summary>
    internal static string GrowToleranceMode_Description
    {
        get { return ResourceManager.GetString("GrowToleranceMode_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Tolerance Mode.
    /// </summary>
    internal static string GrowToleranceMode_DisplayName
    {
        get { return ResourceManager.GetString("GrowToleranceMode_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Controls when the growing of a polygon stops. A higher number will result in larger local seeding regions and a higher probability of leakage, a lower number will cause the grown polygons to stop growing (to fade) earlier..
    /// </summary>
    internal static string LocalGrowTolerance_Description
    {
        get { return ResourceManager.GetString("LocalGrowTolerance_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Growing Tolerance.
    /// </summary>
    internal static string LocalGrowTolerance_DisplayName
    {
        get { return ResourceManager.GetString("LocalGrowTolerance_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Defines the step size for tolerances when using the mouse scroll wheel..
    /// </summary>
    internal static string LocalToleranceUpDownStep_Description
    {
        get { return ResourceManager.GetString("LocalToleranceUpDownStep_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Mouse Wheel Step.
    /// </summary>
    internal static string LocalToleranceUpDownStep_DisplayName
    {
        get { return ResourceManager.GetString("LocalToleranceUpDownStep_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Sets the minimum size of holes inside of the polygons. Increase this setting to reduce holes, set it to zero if no holes in polygons are allowed..
    /// </summary>
    internal static string MinHoleFactor_Description
    {
        get { return ResourceManager.GetString("MinHoleFactor_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Min Hole Factor.
    /// </summary>
    internal static string MinHoleFactor_DisplayName
    {
        get { return ResourceManager.GetString("MinHoleFactor_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Sets the minimum size of new polygons. Small spots (&lt; according pixel area) will be removed. Set to zero to allow all polygons no matter how small they are. High numbers will fully remove holes, small polygons and modify polygon shapes..
    /// </summary>
    internal static string MinPolyFactor_Description
    {
        get { return ResourceManager.GetString("MinPolyFactor_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Min Polygon Factor.
    /// </summary>
    internal static string MinPolyFactor_DisplayName
    {
        get { return ResourceManager.GetString("MinPolyFactor_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Enables the extraction of only one (start) polygon without the extraction of further polygons in surrounding areas..
    /// </summary>
    internal static string OnlyConnected_Description
    {
        get { return ResourceManager.GetString("OnlyConnected_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Only Connected.
    /// </summary>
    internal static string OnlyConnected_DisplayName
    {
        get { return ResourceManager.GetString("OnlyConnected_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Prevents the growth of polygons outside of the current view and therefore limits the Area of Interest to the current view. This setting should not be used for normal processing, only for optimizations..
    /// </summary>
    internal static string RestrictGrowingToViewExtent_Description
    {
        get { return ResourceManager.GetString("RestrictGrowingToViewExtent_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Restrict Grow to View Extent.
    /// </summary>
    internal static string RestrictGrowingToViewExtent_DisplayName
    {
        get { return ResourceManager.GetString("RestrictGrowingToViewExtent_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Prevents the creation of new seeding points outside of the current view (required for faster calculations so that only the current view area is analyzed).
    ///This setting should not be used for normal processing, only for optimizations..
    /// </summary>
    internal static string RestrictSeedingToViewExtent_Description
    {
        get { return ResourceManager.GetString("RestrictSeedingToViewExtent_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Restrict Seeding to View Extent.
    /// </summary>
    internal static string RestrictSeedingToViewExtent_DisplayName
    {
        get { return ResourceManager.GetString("RestrictSeedingToViewExtent_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to The algorithm picks relevant starting points automatically from the data. While the extraction of automatically seeded polygons can be done without further user interaction (the resulting polygon class is indicated by the filter). There are two additional ways to use this tool by interactively adding starting points (&quot;seeding points&quot;) to differentiate between more than two classes or to re-extract polygons based on the existing small polygons..
    /// </summary>
    internal static string Seed_Description
    {
        get { return ResourceManager.GetString("Seed_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Seed.
    /// </summary>
    internal static string Seed_DisplayName
    {
        get { return ResourceManager.GetString("Seed_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Works as the description above says (automatic seeding). The &quot;high&quot; option will be more strict and may result in a higher number of seeded polygons (leakage) for a coarse class (eg. features in the background)..
    /// </summary>
    internal static string SeedTolerance_Description
    {
        get { return ResourceManager.GetString("SeedTolerance_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to SeedTolerance.
    /// </summary>
    internal static string SeedTolerance_DisplayName
    {
        get { return ResourceManager.GetString("SeedTolerance_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Sets the amount by which the maximum size of polygons gets decreased. A lower number will cause larger polygons. Increase this number to see fewer small polygons and more holes.
    ///NOTE: This factor gets applied to MinHoleFactor and MinPolyFactor..
    /// </summary>
    internal static string ShrinkFactor_Description
    {
        get { return ResourceManager.GetString("ShrinkFactor_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Shrink Factor.
    /// </summary>
    internal static string ShrinkFactor_DisplayName
    {
        get { return ResourceManager.GetString("ShrinkFactor_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Controls the delta of tolerances when moving the mouse scroll wheel. Movements are continued until no polygon gets seeded anymore (to have the chance for small to large steps)..
    /// </summary>
    internal static string ToleranceUpDownStep_Description
    {
        get { return ResourceManager.GetString("ToleranceUpDownStep_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Last Tolerance Step.
    /// </summary>
    internal static string ToleranceUpDownStep_DisplayName
    {
        get { return ResourceManager.GetString("ToleranceUpDownStep_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Sets the mouse wheel step relative to the last tolerance/threshold or absolute (to 1.0).
    ///NotNormalized: (is possible but needs to be set manually)
    ///Practically anything between 0.5 and 2 is logical here..
    /// </summary>
    internal static string ToleranceUpDownStepFactor_Description
    {
        get { return ResourceManager.GetString("ToleranceUpDownStepFactor_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Tolerance Step Mode.
    /// </summary>
    internal static string ToleranceUpDownStepFactor_DisplayName
    {
        get { return ResourceManager.GetString("ToleranceUpDownStepFactor_DisplayName", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Randomly cuts holes in polygons. This is quite graphical, but works actually well for clouds and to separate foreground content (trees, structures).
    ///Do not use on very noisy data. Leave enabled, except if you want to stop seed polygon dilation when you see that a previously difficult to remove object is about to get extracted as polygon sooner than the important structure is mapped fine enough..
    /// </summary>
    internal static string WeedPolygons_Description
    {
        get { return ResourceManager.GetString("WeedPolygons_Description", resourceCulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Weed Polygons.
    /// </summary>
    internal static string WeedPolygons_DisplayName
    {
        get { return ResourceManager.GetString("WeedPolygons_DisplayName", resourceCulture); }
    }
}
