/*
 * Base for commands tied to a toolbar item, a menu item or both. The constructors settle the
 * command's text and icon and tag each given control with the command. They also hook the
 * control's Click to OnClickWrapped and set the first visible and enabled state; UpdateStatus
 * later keeps both controls in step. AddGuiElements can build a fresh toolbar button or
 * split-button entry. OnTextChanged appends the shortcut keys to its text, and Dispose unhooks the
 * handlers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;

#pragma warning disable CA1416 // Validate platform compatibility

namespace QUARONEX.LibViewer.MapCommands
{
   public abstract class ButtonBaseCommand : BaseCommand
   {
      /// <summary>
      /// Read by OnGlobalKeyDown; several commands override it to false so no key press runs them.
      /// </summary>
      public override bool AllowKeyShortCut => true;

      public override bool AllowInSplitButton => true;
      /// <summary>
      /// GUI element in toolbar
      /// </summary>
      public ToolStripItem Button;

      /// <summary>
      /// GUI element in menu
      /// </summary>
      public readonly ToolStripMenuItem MenuItem;

      /// <summary>
      /// Allow to set the text of the command
      /// </summary>
      /// <param name="_main">Main application</param>
      /// <param name="name">name of command</param>
      /// <param name="arrangeable">Whether this command can be proposed to be added to the main interface.</param>
      /// <param name="_button">Button in toolbar/menu; The tooltip of the button is also set to <paramref name="name"/></param>
      /// <param name="_menuItem">Menu item in main menu</param>
      /// <param name="alsoWorksIn3D">Whether the command internally works with a 3D scene</param>
      protected ButtonBaseCommand(MapViewerManager _main, string name, Image icon, bool arrangeable,
         ToolStripItem _button,
         ToolStripMenuItem _menuItem, bool alsoWorksIn3D, params string[] requiredExtensions)
         : this(_main, name, icon, null, arrangeable, _button, _menuItem, alsoWorksIn3D, requiredExtensions) { }

      /// <summary>
      /// Builds the extension requirement from the application config and the given extension
      /// names.
      /// </summary>
      protected ButtonBaseCommand(MapViewerManager _main, string name, Image icon, string typeString, bool arrangeable,
         ToolStripItem _button,
         ToolStripMenuItem _menuItem, bool alsoWorksIn3D, params string[] requiredExtensions)
         : this(_main, name, icon, typeString, arrangeable, _button, _menuItem, alsoWorksIn3D, ExtensionRequirement.Create(_main.AppConfig, and: false, requiredExtensions)) { }

      /// <summary>
      /// Text comes from the button if it has non-blank text. Otherwise it comes from the menu item
      /// with "..." removed when name is null, else from name; e.g. name null and menu "Clip..."
      /// give "Clip". A given button's image replaces icon even when that image is null, and the
      /// command is arrangeable only when no button is given.
      /// </summary>
      protected ButtonBaseCommand(MapViewerManager _main, string name, Image icon, string typeString, bool arrangeable,
         ToolStripItem _button,
         ToolStripMenuItem _menuItem, bool alsoWorksIn3D,
         ExtensionRequirement extensionRequirement)
         : base(_main, !string.IsNullOrWhiteSpace(_button?.Text) ? _button.Text : _menuItem != null && name == null ? _menuItem.Text.Replace("...", "") : name, _button != null ? _button.Image : icon, typeString,
            _button == null && arrangeable, alsoWorksIn3D, extensionRequirement)
      {
         Button = _button;
         MenuItem = _menuItem;
         if (Button != null)
         {
            // The Tag points back at this command; OnTextChanged then adds any shortcut suffix and
            // the tooltip.
            Button.Tag = this;
            OnTextChanged();
            Button.Click += OnClickWrapped;
            if (string.IsNullOrEmpty(Button.Name))
            {
               // Default name such as "ToolStripItemCheckGapsCommand" when the item has none.
               Button.Name = "ToolStripItem" + GetType().Name;
            }
         }
         if (MenuItem != null)
         {
            MenuItem.Tag = this;
            if (RequiresInternalExtension)
            {
               // Menu text of commands needing an internal extension is passed through
               // GetMarkedInternalName.
               MenuItem.Text = ExtensionConfig.GetMarkedInternalName(MenuItem.Text);
            }
            MenuItem.Click += OnClickWrapped;
            if (string.IsNullOrEmpty(MenuItem.Name))
            {
               MenuItem.Name = "MenuItem" + GetType().Name;
            }
         }
         UpdateStatus();
      }

      public override void AddGuiElements(object parent)
      {
         // Inside a split button the command becomes a menu entry in its drop-down, with a
         // keyboard icon as fallback.
         if (parent is ToolStripSplitButton tsb)
         {
            // Doubling '&' shows it literally instead of as a mnemonic; OnTextChanged at the end
            // rebuilds the text from the raw Text, so it is never doubled twice.
            string buttonText = Text?.Replace("&", "&&");
            Button = new ToolStripMenuItem(buttonText, Icon??ResLibViewerImages.keyboard_command)
            {
               Tag = this,
               Name = GetTypeString()
            };
            Button.Click += OnClickWrapped;
            Button.Margin = new Padding(1, 1, 1, 2);
            tsb.DropDownItems.Add(Button);
         }
         else
         {
            // Any other parent must be a ToolStrip, or the cast when adding the button throws.
            Button = new ToolStripButton(Text, Icon ?? CustomIcon)
            {
               Tag = this,
               Name = GetTypeString(),
               ToolTipText = Text,
            };
            Button.Click += OnClickWrapped;

            if (Button.Image == null)
            {
               // load default icon if it is available
               try
               {
                  // The program folder icon wins over the user folder icon; a loaded image is kept
                  // in CustomIcon, so later calls reuse it.
                  if (File.Exists(ProgramFolderIconPath))
                  {
                     Button.Image = CustomIcon = ImageLoader.Default.LoadImage(ProgramFolderIconPath);
                  }
                  else if (File.Exists(UserFolderIconPath))
                  {
                     Button.Image = CustomIcon = ImageLoader.Default.LoadImage(UserFolderIconPath);
                  }
               }
               catch (Exception e)
               {
                  // A bad icon file is only logged, leaving the button to show its text.
                  GlobalLog.LogWarning(e, $"Problem reading icon for {GetTypeString()}");
               }
            }

            if (Button.Image == null)
            {
               Button.DisplayStyle = ToolStripItemDisplayStyle.Text;
            }
            else
            {
               Button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }

            Button.Margin = new Padding(1, 1, 1, 2);

            ((ToolStrip)parent).Items.Add(Button);
         }
         OnTextChanged();
      }

      /// <summary>
      /// Detaches only the toolbar element; the menu item keeps its tag and handler.
      /// </summary>
      public override void RemoveGuiElements()
      {
         if (Button != null)
         {
            Button.Tag = null;
            Button.Click -= OnClickWrapped;
            Button = null;
         }
      }

      protected override void OnTextChanged()
      {
         base.OnTextChanged();
         if (Button != null)
         {
            string strippedText = adjustButtonText(Text);
            Button.Text = strippedText;
            if (Button is ToolStripButton)
            {
               // Only toolbar buttons get a tooltip, falling back to the button text when
               // ToolTipText is empty.
               Button.ToolTipText = string.IsNullOrEmpty(ToolTipText) ? strippedText : adjustButtonText(ToolTipText);
            }
         }
      }

      /// <summary>
      /// Menu items get '&amp;' doubled, and shortcut keys are appended in braces. For example,
      /// with both keys set the text becomes "Text {k1; k2}", each key written by
      /// CurrentKeyState.KeyToString.
      /// </summary>
      private string adjustButtonText(string buttonText)
      {
         buttonText = Button is ToolStripMenuItem ? buttonText?.Replace("&", "&&") : buttonText;
         if (Key1 != Keys.None && Key2 != Keys.None)
         {
            buttonText += " {" + CurrentKeyState.KeyToString(Key1) + "; " + CurrentKeyState.KeyToString(Key2) + "}";
         }
         else if (Key1 != Keys.None)
         {
            buttonText += " {" + CurrentKeyState.KeyToString(Key1) + "}";
         }
         else if (Key2 != Keys.None)
         {
            buttonText += " {" + CurrentKeyState.KeyToString(Key2) + "}";
         }
         return buttonText;
      }

      protected override void keyChanged() => OnTextChanged();

      public override void OnGlobalKeyDown(KeyEventArgs e)
      {
         if (AllowKeyShortCut && CurrentKeyState.WasPressed(this, CurrentKeyState.GetPressedKeyCode(e)))
         {
            // Runs the command as if the button were clicked, with null event arguments, and marks
            // the key as handled.
            OnClickWrapped(Button, null);
            e.Handled = true;
         }
      }

      public override void UpdateStatus()
      {
         base.UpdateStatus();
         if (Button != null)
         {
            // The toolbar item uses Available, which also takes it out of the layout, while the
            // menu item uses Visible.
            Button.Available = IsVisible;
            Button.Enabled = IsEnabled;
         }
         if (MenuItem != null)
         {
            MenuItem.Visible = IsVisible;
            MenuItem.Enabled = IsEnabled;
         }
      }

      protected void setButtonChecked(bool _checked)
      {
         if (Button != null)
         {
            if (Button is ToolStripButton button)
            {
               button.Checked = _checked;
            }
            else if (Button is ToolStripMenuItem item)
            {
               item.Checked = _checked;
               // An entry in a split button's drop-down also becomes that button's selected item,
               // and the button is repainted.
               if (Button.Owner is ToolStripDropDownMenu)
               {
                  var owner = Button.OwnerItem;
                  if (owner is CustomToolStripSplitButton sb)
                  {
                     sb.SelectedToolStripItem = item;
                     owner.Invalidate();
                  }
               }
            }
         }
         if (MenuItem != null)
         {
            MenuItem.Checked = _checked;
         }
      }
      protected override void Dispose(bool disposing)
      {
         // Handlers are removed only when disposing and RemoveMapCommand returns true.
         if (disposing && main.RemoveMapCommand(this))
         {
            if (Button != null)
            {
               Button.Click -= OnClickWrapped;
            }
            if (MenuItem != null)
            {
               MenuItem.Click -= OnClickWrapped;
            }
         }
      }

      protected override void OnIconChanged()
      {
         base.OnIconChanged();
         if (Button != null)
         {
            Button.Image = Icon;
            Button.Invalidate();
            // A split button owning this entry is repainted too, so its shown image follows the
            // change.
            if (Button.Owner is ToolStripDropDownMenu)
            {
               var owner = Button.OwnerItem;
               if (owner is CustomToolStripSplitButton)
               {
                  owner.Invalidate();
               }
            }
            Button.Owner?.Refresh();
         }
      }
   }
}
