/*
 * Makes a toolbar and menu command that opens one dockable raster-properties form and registers
 * eight keyboard shortcuts that drive that form. The form is created lazily by GetOrCreateForm,
 * only when the command is licensed, and is cached in a field that is cleared when the form
 * closes, so a later click builds a fresh form. OnGlobalKeyDown compares the pressed keys with
 * each shortcut in turn and forwards at most one action to the open form. Disposing the command
 * closes any form still open.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;

namespace QUARONEX.LibViewer.MapCommands;

public class SetRasterPropsCommand : ButtonBaseCommand
{
   /// <summary>
   /// Each shortcut is registered in main.SpecialKeyControls under this command's category and
   /// starts with no key bound.
   /// </summary>
   public readonly SpecialKeyControl ToggleBandCombo;
   public readonly SpecialKeyControl ToggleAreaOfView, IncreaseStdDevFactor, DecreaseStdDevFactor,
      IncreaseChannel, DecreaseChannel, IncreaseTimeStamp, DecreaseTimeStamp;

   /// <summary>
   /// Holds the single open form, or null before the first click and after the form has closed.
   /// </summary>
   private SetRasterPropsForm? setRasterPropsForm;
   /// <summary>
   /// Always false for this command, so its keyboard handling comes from the eight
   /// SpecialKeyControl entries below.
   /// </summary>
   public override bool AllowKeyShortCut => false;

   public SetRasterPropsCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
      : base(_main, "Set Raster Props", ResLibViewerImages.SetRasterProps, arrangeable, _button, _menuItem, true, "SetRasterProps")
   {
      // Category is set first because every SpecialKeyControl created below is filed under it.
      Category = ResLibViewerStrings.Layer_Effects;
      // Each entry passes a display name, a unique id string and Keys.None twice, so no key is
      // assigned until the user binds one; ExtensionRequirement ties it to the same extension
      // requirement as the command.
      DecreaseTimeStamp = new SpecialKeyControl(main.SpecialKeyControls, "DecreaseTimeStamp", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.DecreaseTimeStamp", Keys.None, Keys.None, ExtensionRequirement);
      IncreaseTimeStamp = new SpecialKeyControl(main.SpecialKeyControls, "IncreaseTimeStamp", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.IncreaseTimeStamp", Keys.None, Keys.None, ExtensionRequirement);
      DecreaseChannel = new SpecialKeyControl(main.SpecialKeyControls, "DecreaseChannel", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.DecreaseChannel", Keys.None, Keys.None, ExtensionRequirement);
      IncreaseChannel = new SpecialKeyControl(main.SpecialKeyControls, "IncreaseChannel", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.IncreaseChannel", Keys.None, Keys.None, ExtensionRequirement);
      DecreaseStdDevFactor = new SpecialKeyControl(main.SpecialKeyControls, "DecreaseStdDevFactor", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.DecreaseStdDevFactor", Keys.None, Keys.None, ExtensionRequirement);
      IncreaseStdDevFactor = new SpecialKeyControl(main.SpecialKeyControls, "IncreaseStdDevFactor", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.IncreaseStdDevFactor", Keys.None, Keys.None, ExtensionRequirement);
      ToggleAreaOfView = new SpecialKeyControl(main.SpecialKeyControls, "ToggleAreaOfView", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.ToggleAreaOfView", Keys.None, Keys.None, ExtensionRequirement);
      ToggleBandCombo = new SpecialKeyControl(main.SpecialKeyControls, "ToggleBandCombo", Category, ResLibViewerImages.keyboard_command,
         "QUARONEX.LibViewer.SetRasterPropsCommand.ToggleBandCombo", Keys.None, Keys.None, ExtensionRequirement);
   }

   /// <summary>
   /// Returns null when the command is not licensed; otherwise it returns the cached form or
   /// creates one.
   /// </summary>
   internal SetRasterPropsForm? GetOrCreateForm()
   {
      if (setRasterPropsForm == null && IsLicensed)
      {
         setRasterPropsForm = new SetRasterPropsForm(main);
         // Clearing the field on close stops a disposed form from being reused; the next call
         // creates a new one.
         setRasterPropsForm.FormClosed += (_, _) => setRasterPropsForm = null;
      }
      return setRasterPropsForm;
   }

   public override void OnGlobalKeyDown(KeyEventArgs e)
   {
      // The else-if chain means only the first matching shortcut acts. The key is marked handled
      // even when no form is open and the call does nothing.
      if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(DecreaseTimeStamp, e.KeyData))
      {
         setRasterPropsForm?.DecreaseTimeStamp();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(IncreaseTimeStamp, e.KeyData))
      {
         setRasterPropsForm?.IncreaseTimeStamp();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(DecreaseChannel, e.KeyData))
      {
         setRasterPropsForm?.DecreaseChannel();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(IncreaseChannel, e.KeyData))
      {
         setRasterPropsForm?.IncreaseChannel();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(DecreaseStdDevFactor, e.KeyData))
      {
         setRasterPropsForm?.DecreaseStdDevFactor();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(IncreaseStdDevFactor, e.KeyData))
      {
         setRasterPropsForm?.IncreaseStdDevFactor();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(ToggleAreaOfView, e.KeyData))
      {
         setRasterPropsForm?.ToggleAreaOfView();
         e.Handled = true;
      }
      else if (QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.WasPressed(ToggleBandCombo, e.KeyData))
      {
         setRasterPropsForm?.ToggleBandCombo();
         e.Handled = true;
      }
      // The base handler runs after every key press, whether or not a shortcut matched.
      base.OnGlobalKeyDown(e);
   }

   public override void OnClick(object? sender, EventArgs e)
   {
      // Relies on the command being licensed, because GetOrCreateForm returns null otherwise.
      GetOrCreateForm()!.Show(main.DockPanel, main.Form);
   }

   /// <summary>
   /// Left empty so that no base post-click step runs after the form is shown.
   /// </summary>
   protected override void AfterClicked(object? sender, EventArgs e)
   { }

   protected override void Dispose(bool disposing)
   {
      // The form is closed only on explicit disposal; its FormClosed handler then clears the
      // field.
      if (disposing)
         setRasterPropsForm?.Close();
      base.Dispose(disposing);
   }
}
