/*
 * Holds a piece of text together with its horizontal alignment, and writes it to or reads it from
 * the attributes of an XML node. Both fields are read-only, so a changed value means a new
 * instance.
 */
using System.Xml;
using static QUARONEX.LibGo.PropertyBag.PropBag;
using System.Windows.Forms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibGo.WinForms.UITypeEditors
{
    public class TextBlock : IXmlExportable
    {
        public readonly string Text;
        public readonly HorizontalAlignment HorizontalAlignment;

        public override string ToString()
        {
            return Text;
        }

        public TextBlock()
        {
            Text = string.Empty;
            HorizontalAlignment = HorizontalAlignment.Left;
        }

        /// <summary>
        /// A null source leaves the defaults set by the parameterless constructor: empty text and
        /// left alignment.
        /// </summary>
        public TextBlock(TextBlock textBlock)
            : this()
        {
            if (textBlock != null)
            {
                Text = textBlock.Text;
                HorizontalAlignment = textBlock.HorizontalAlignment;
            }
        }

        /// <summary>
        /// The text is stored as given; no null check is made here.
        /// </summary>
        public TextBlock(string text, HorizontalAlignment horizontalAlignment)
        {
            Text = text;
            HorizontalAlignment = horizontalAlignment;
        }

        public static TextBlock ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode,
                                              ImportErrorLogger errorLogger)
        {
            // Starts from the same defaults as the parameterless constructor and passes them by
            // ref, so importAttribute can overwrite them from the node; any problem goes to
            // errorLogger.
            var Text = string.Empty;
            XmlHelper.importAttribute(importSettings, xmlNode, "Text", ref Text, errorLogger);

            var HorizontalAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            XmlHelper.importAttribute(importSettings, xmlNode, "HorizontalAlignment", ref HorizontalAlignment,
                                      errorLogger);

            return new TextBlock(Text, HorizontalAlignment);
        }

        public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            // These attribute names must match those read in ImportFromXml for a round trip to
            // work.
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "Text", Text);
            XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "HorizontalAlignment", HorizontalAlignment);
        }
    }
}
