/*
 * Defines point symbology for viewshed points, built like the other new-graphics symbologies. A
 * static default goes to the base constructor as a Point-type symbology. ImportFromXml creates
 * such a default instance and overwrites it from XML. createCopy and Create both return a
 * Symbology from CreateCopy rather than this instance's own object. ToString shows the 2D point
 * symbol's name.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Drawing;
using System.Numerics;
using System.Xml;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class NewViewshedPointSymbology : NewGraphicsSymbology {
    public NewViewshedPointSymbology()
        : base(SymbologyPropertyType.Point, defaultSymbology) {
    }

    /// <summary>
    /// The 2D symbol is a single dodger-blue circle with a black outline inside a multi-symbol
    /// named "ViewshedPoint". The 3D symbol has the same name in the "General" group. It combines
    /// an ImageResource, built from a fixed Guid and an embedded encoded string, with one
    /// dodger-blue constant-rectangle 3D point measured in pixels. The 3D label placement and the
    /// line pen take the library defaults.
    /// </summary>
    private static Symbology defaultSymbology = new Symbology {
        PointSymbol = MultiPointSymbol.Create("ViewshedPoint", null,
            [
             SimplePointSymbol.Create(SimplePointSymbolType.Circle, 7, 3, Color.DodgerBlue, Color.Black, 1, 0.5f, 0.5f, 0)
        ]),
        LabelPlacement3D = LabelPlacement3D.Default,
        PointSymbol3D = MultiPointSymbol3D.Create("ViewshedPoint", "General", 30, 30,
            ImageResource.Create(Guid.Parse("531f0c2d-5b93-41f8-be69-4d5b60c399a3"),
                             "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAkjSURBVHhe7VgJcJXlFSWPrGZ5+75nIQEbMSibZXnYIoIgpOx7A2EHCWHHws8SyEplbWkpFalYlGptwdbS0lRq1da2aq1W29qKVUCIEpZAbacez/3eCwF1mOl0Ovw4/52588//8ibJPffcc8/3tTPCCCOMMMIII4wwwggjjDDCCCOM+H9HarfymK10q+YesV3zTz/Y6J/6eKNr6EbNMmCN1r5oSCzxtc9WpPWYHQvPe6oxtPJv8K96E34+vff+Bb4Vr8O77BW4F78IX+XzcN3zNLyzDsHZf6Vm8ne//sFI6zknFq54pjG89jj8rbnmGHxr3oFPewveVX+H9yt/hWf5a3AveRmuhb+Dc/4zcMz+ORzlB2GPLdKSLAXXJxC2cXu0SNUJBKpOIbC+ifmeevqrTsK/7t04EKv/AR8ZcQUIlQkQZh2GbcoP4Bn3ANKKR2iJX3t9hH3CXi28oQnB6tMIVDdflnzfIECcugIE70oygSPhWfYqx+EluBb8Bs55R2Cf8RNYv/wYrGPuR/r1AoJ94j4twiKDNWcQrD3LPBd/1kg2K1CCAgKZEFh7giBwHFYdJQve+NRRsJU/AeuEfbAN346MTkP1DYJl7B4tWv1+ongWXnceoUSG+R4mECGCENrA75AFgVYWUA98Iowr/gzPUoriohfgqvg1HHOfgn36k2TBozCP3gX74Fq0d3fWJwjpvSti+UJ7KV4V3YJw/QVmCyKS/CxKAKL8eYQghakHwap3yYJj8IsWXDEGLybG4JewzzwE65THYRn3ICylW+DstwhJqTb9CaN98iNaVCjOTrcWH2FGmXkEIL/+PArqzqGg9gzyak4jSrDCBCBIAAKfAEB04HkC8DTss34G29QDsEz4LiwjdsA6YDVSc2ONiT+rj8i8q07LlYJYnOp+a/ENF5DPLGIWb2xB54bzuKn+LDrWnkYBvx8lAKEEAP5PA4C+QG0DrkTLxIdhHflNZA+shrXnDCSl2fXDAuuEh7RciltIZvyy7ucliu/y1QvovfkivrD1IvpuOo9b65vRqboJeQQgLABQA+LmiBpwaQQ+CUDOqG8hZ3A9rL3mweQo0g8LZI6jCgChPwWPlBfqF6jOs/gt/8TInf9G+Z4PMWbnB+i36Qw61zShA31ChFsgqB0lAG9QBF9PiGCbBjhkBAiAVQGwC9lD6mHpswDJvi5I/PlrG2mfvycW5EqLEABR+bAAQBZECUJhQwtK2P0B2z/A7L3A2oPA3L0fYuCWs+hS24TCquME4G0ExR7TDHm5Bj1LXyYAv1dbwDmXXmDmT6kBPyQD9ikGZJMB5j6VSA72pBjqYAzMI3dqss5E2UNUeGGBKH4us5DCV7LxPO7YdhHlD/wHS/YDU+7/F/pvakZJ9Ul0WHcMkdVvIcD593P+vcv+BM+SP8BNH+Ca/yxcsgZnHFKOUETQLBowuA7ZwoD8L1IHHDoAYNQuTTx+iOYmRLcnIAgTZOUV1J1FMUXvtvvOYdC2FpR+rQV3bj6DHnVNuHH9CeSx+2HtTQRogtTBiPT3cP7d6mD0KxqhRvqAH8Na9hgs4x9EzvCvI2dQDTJ7V6B9pC+SssPX3hOYx+7WxMyIsQkLC0QLuA4jzFxmYW0zOtc1o2v9aXSvfx+31J7C51h8wdp3VPeDckKU7i+Pd99L+ruF/pfmn05w8vdgHbsH5i9tR87AKqTfNgcmX1ck5UR0AAAZ4Fv9tvL2QZobxQQ6PQFDxiKv+j10YHak6nfccBJFFL58Fh9l8SGeBgOcfd+K19j9P8LX2n3aYOecX6izgMy/CKBl9LdhGbYFmf1XIbVrOUzeW/TBgJwROzSfqDhZIFoQ5OkvRDaECEaYzwgzSpHM5crLW3cc0UTnpfggqe8n9QNcfX523yezX/FcovuH4Zj2I9jLvg/b+L30AN9QKzAjthQpN4+HydOFAISuPQBy5pfjrE+jmSEIfh5wBIjQpTzBXX9c7fswZz7EnR9UnWfx3Ps+Fu/lAchD/+/m6nNz9l3svpPdd7D7jkmPwDZ2N8ylW5E5cD3Ses1HcqdhBKAESVnBaw9ASpfJMQ/n18tZVocaGQfu9kAiQypZuHSdgiczL7SXzvuXvwof156XxXtJfQ+p76byuzn7rmlPwFn2qOq+qH/WkI3IEPp3mwaTvztMbgKgFzcozk2OsnKklQsOGQkBw6/yKAL8TFZdkGYnQMELtNKexfsWv6Cuw7wVz8Iz7wjcsw/DReV38ABk5e43j9mN7NJtuIHdT++zEMk3DkcS6W9y36wPIyRhnfRwo5szrEAQRScQKoUVAoqMCD+XVecjW3zLXiHtRfETnWfxbs69S67CZjwJuwjf5P0wU/mzeQDKlNm//V52fzpMwV5Iku7rQQBbI7l4TMw5/zl6eILA4mQkBAwPC1ZPeWfHxeYqoyNqT8GTmRfFd7HzThZvZ/FK9bn2zDz+5gj1774PN9yxBnScSC4exeIpfgoAHcz/5cF/uNFJBXct5B4nEHKz4xZbK09V9EvK4yuXx4OOUnsKnpMzL4ovFx/x4tl5MT20vVnDNsep33cJUkomUvi4+lTxOtj/H4/kortjDs6vFCUHGVflb9XVlspKSb7LAedS4UfiTk+8Pted2N3Li88W1R9UjfR+y5By61SYwn3ixetJ/D4eab0XaGJd5SpLdrkqVEyNPCVlv0vHhe5UetV1Oelx11u47szjvkPa72TnaXgGblDFp3abgfb5A9qon6WD3X+1SI8t1eQKS4qTItUdv1BcCma3lbuTjpcfUIVbJ+2nz+eqE7UfviM+83eS9jQ8InrJHYe2dV5Pwne1SO0+U7Oyo3KZKXMdzwPxGS/jeuPn0nHL+IdU4dJ1WXWi9iJ46X0Xk/ZlMEVvv/6Kb43k4pGaqLjQWhRdZtssnZZ3KXr0LrXiFN0HN7DrPOQI5XvMRvJNY9sEj/te97S/WqR0HqdlDmlQii5dzi7dgqyhm5BJZ5fJo21Gf3achcuaSymZkJj3ROG2osZ2erwB/m/D7M7V2hfepYmTy4ix2N4LVMEcFbXeZM5Nvm5thVsLG3Wr9P9ryDWWHGKE1kk2FiqZFeY7P/ssdNsII4wwwggjjDDCCCOMMMIII4zQebRr9xH88MujtJKP9QAAAABJRU5ErkJggg==", null),
            2,
            [
                SimplePointSymbol3D.Create(Vector3.Zero,Vector3.One,Vector3.Zero,SizeUnit.Pixel,1,10,15,0,0,true, true, PointType.ConstantRectangle,
                                 Color.DodgerBlue, 0.35f,0)
            ]
           ),
        LinePen = MultiPen.Default
    };

    /// <summary>
    /// Creates an instance holding the defaults, then lets ImportSymbology replace them from
    /// xmlNode and report errors to errorLogger.
    /// </summary>
    public static NewViewshedPointSymbology ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger) {
        var s = new NewViewshedPointSymbology();
        s.ImportSymbology(importSettings, xmlNode, errorLogger);
        return s;
    }

    /// <summary>
    /// The copy gets the Symbology returned by CreateCopy, not the same reference this instance
    /// holds.
    /// </summary>
    protected override NewGraphicsSymbology createCopy() {
        return new NewViewshedPointSymbology() {
            Symbology = this.Symbology.CreateCopy()
        };
    }

    public Symbology Create() {
        // Gives each call its own copy, so the caller never gets this instance's Symbology object.
        return Symbology.CreateCopy();
    }

    public override string ToString() {
        // With the defaults this is "ViewshedPoint", unless imported XML sets another point
        // symbol.
        return Symbology.PointSymbol.Name;
    }
}
