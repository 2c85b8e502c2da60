namespace QUARONEX.LibGo.Data.GDI
{
    /// <summary>
    /// The GDI helpers scripts may use, for ScriptCompiler.AddScriptingTypes.
    /// </summary>
    public static class GdiScriptingTypes
    {
        public static Type[] GetScriptingTypes()
        {
            return new[] { typeof(BitmapHelpers), typeof(RasterBitmapHelpers) };
        }
    }
}
