using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using Microsoft.Extensions.Logging;
using Ookii.Dialogs.WinForms;

namespace QUARONEX.LibGo.WinForms
{
    /// <summary><para>GuiHelpers is a huge collection of static helper methods.</para>
    /// <para>The most important are:</para>
    /// <para><see cref="InitializeWinForms"/> needs to be called at the beginning of every WinForms application.</para>
    /// <para><see cref="BrowseFile(string,int,string,string,string)"/>, <see cref="BrowseFiles(string,int,string,string)"/>, <see cref="BrowseSaveFile(string,string,string,string,string,bool,bool,string)"/> and <see cref="BrowseDirectory(string,string,bool,string)"/>
    /// all take a restoreKey parameter to store and restore the last used directory. The strings <see cref="DataFilesRestoreKey"/>, <see cref="ProjectDirectoryRestoreKeyName"/> and <see cref="DefaultDataDirectoryRestoreKeyName"/> are predefined restore keys
    /// which can be used to share a dialog directory among different kind of files (so for example after browsing .png files all other file dialogs use the directory where the .png file was browsed).</para>
    /// </summary>
    public static class GuiHelpers
    {
        /// <summary>
        /// Allows to control how the restore keys will be set.
        /// The restore keys are the keys added to the directory dictionary when it is saved to a file.
        /// The restore keys are determined only once when the file is saved, and the data are saved led together with the restore key. 
        /// So later changes of this value have only effect for operations like setting a new data file directory.
        /// </summary>
        public static RestoreKeyOption RestoreKeyOption = RestoreKeyOption.Separate;

        /// <summary>defines the restore key which is the same as for data files</summary>
        public const string DataFilesRestoreKeyName = "DataFiles";

        /// <summary>defines the restore key which is the same as the project directory</summary>
        public const string ProjectDirectoryRestoreKeyName = "ProjectDirectory";

        /// <summary>defines the restore key which is the same as the default data directory key</summary>
        public const string DefaultDataDirectoryRestoreKeyName = "DefaultDataDirectory";

        /// <summary>the default screen DPI</summary>
        public const float DefaultDpi = 96f;

        /// <summary>the stored directories by restore key</summary>
        private static readonly Dictionary<string, string> restoredDirectories = new Dictionary<string, string>();

        /// <summary>
        /// the restore key which is used for the "basemap" rasters
        /// </summary>
        public static string RasterInputRestoreKey
        {
            get
            {
                // The key is computed on every read, so a change of RestoreKeyOption affects the
                // next dialog. Project and DefaultDataDirectory map every kind of file to a key
                // that StoreDirectory will not overwrite, so dialogs keep opening in that
                // directory. Same makes all kinds share the DataFiles key, so they follow each
                // other.
                switch (RestoreKeyOption)
                {
                    case RestoreKeyOption.Same:
                        return DataFilesRestoreKeyName;
                    case RestoreKeyOption.Project:
                        return ProjectDirectoryRestoreKeyName;
                    case RestoreKeyOption.DefaultDataDirectory:
                        return DefaultDataDirectoryRestoreKeyName;
                    default:
                        // Separate, and any other value, gives this kind of file its own key,
                        // remembered independently of the others.
                        return "RasterInput";
                }
            }
        }

        /// <summary>
        /// the restore key which is used for the saved rasters
        /// </summary>
        public static string RasterOutputRestoreKey
        {
            get
            {
                switch (RestoreKeyOption)
                {
                    case RestoreKeyOption.Same:
                        return DataFilesRestoreKeyName;
                    case RestoreKeyOption.Project:
                        return ProjectDirectoryRestoreKeyName;
                    case RestoreKeyOption.DefaultDataDirectory:
                        return DefaultDataDirectoryRestoreKeyName;
                    default:
                        return "RasterOutput";
                }
            }
        }

        /// <summary>
        /// the restore key which is used for vector types loaded from files
        /// </summary>
        public static string VectorInputRestoreKey
        {
            get
            {
                switch (RestoreKeyOption)
                {
                    case RestoreKeyOption.Same:
                        return DataFilesRestoreKeyName;
                    case RestoreKeyOption.Project:
                        return ProjectDirectoryRestoreKeyName;
                    case RestoreKeyOption.DefaultDataDirectory:
                        return DefaultDataDirectoryRestoreKeyName;
                    default:
                        return "VectorInput";
                }
            }
        }

        /// <summary>
        /// the restore key which is used for vector types saved to files
        /// </summary>
        public static string VectorOutputRestoreKey
        {
            get
            {
                switch (RestoreKeyOption)
                {
                    case RestoreKeyOption.Same:
                        return DataFilesRestoreKeyName;
                    case RestoreKeyOption.Project:
                        return ProjectDirectoryRestoreKeyName;
                    case RestoreKeyOption.DefaultDataDirectory:
                        return DefaultDataDirectoryRestoreKeyName;
                    default:
                        return "VectorOutput";
                }
            }
        }

        /// <summary>
        /// the restore key which is used for any (raster and vector) data files
        /// </summary>
        public static string DataFilesRestoreKey
        {
            get
            {
                switch (RestoreKeyOption)
                {
                    case RestoreKeyOption.Same:
                        return DataFilesRestoreKeyName;
                    case RestoreKeyOption.Project:
                        return ProjectDirectoryRestoreKeyName;
                    case RestoreKeyOption.DefaultDataDirectory:
                        return DefaultDataDirectoryRestoreKeyName;
                    default:
                        // DataFilesRestoreKey is the DataFiles key under both Same and Separate;
                        // only Project and DefaultDataDirectory change it.
                        return DataFilesRestoreKeyName;
                }
            }
        }

        /// <summary>an empty form the screen DPI from is read</summary>
        private class InitHandleForm : Form
        {
            /// <summary>creates the handle so settings the AutoScaleMode not anymore possible</summary>
            public void InitHandle()
            {
                CreateHandle();
            }
        }

        /// <summary>The DPI scaling read from the first instanciated winforms control.</summary>
        public static float DisplayDpi { get; private set; } = 96f;

        /// <summary>Scaling factor relative to 96 dpi</summary>
        public static float DpiScaling { get; private set; } = 1f;

        /// <summary><para>Standard default DPI is 96.</para>
        /// <para>May be DPI scaling is used - read the local DPI factor from a test control.</para>
        /// </summary>
        /// <param name="defaultIcon">The standard form icon to be used for normal windows. If the windows has a system icon set and the icon has not changed this icon is displayed. If it is set we handle the icon setting for some reasons</param>
        /// <returns>The internally used winforms exception logger. Only useful to set the logger level or to let it run even if an exception has been shown once (LogOnlyOnce=false). But this should never be done.</returns>
        public static WinFormsExceptionLogger InitializeWinForms(Icon defaultIcon = null)
        {
            // Each call adds these handlers again, so a second call makes every exception show its
            // dialog twice.
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //Fix the handle to get only the right DPI for the following custom dialogs!
            using (var initHandleForm = new InitHandleForm())
            {
                initHandleForm.InitHandle();
            }

            // Get the DPI
            using (var dummyControl = new System.Windows.Forms.Control())
            {
                var graphics = dummyControl.CreateGraphics();// get the graphics context
                DisplayDpi = graphics.DpiX;
                // Example: 144 DPI gives DpiScaling 1.5. Every DPI helper here uses this value, so
                // they leave sizes unchanged until InitializeWinForms has run.
                DpiScaling = DisplayDpi / DefaultDpi;
                graphics.Dispose();
            }

            //set the window icon for all windows
            if (defaultIcon != null)
            {
                ReplaceDefaultFormIconWith(defaultIcon);
            }

            var fac = new MultiProgressDialogProvider();
            ProcessInfo.SetDialogProvider(fac);

            //the main thread dialog is optional but better to have it:
            MainThreadProgressDialogProvider.Init(); // but will not use it automatically

            MessageBoxEx.SetMessageBoxProvider(new WinFormsMessageBoxProvider());
            var winFormsExceptionLogger = new WinFormsExceptionLogger(LogLevel.Error, DebugHelpers.UseConditionalDebugChecks ? LogLevel.Warning : LogLevel.None);
            GlobalLog.SetUiLogger(winFormsExceptionLogger);

            //by default the GlobalLog console logger is switched off
            GlobalLog.SetLogger(null);

            Singleton<IGetProperties>.Instance = new WinFormsGetProperties();
            Singleton<IGetEditorAttributes>.Instance = new WinFormsGetEditorAttributes();

            // This is the same instance registered through GlobalLog.SetUiLogger above.
            return winFormsExceptionLogger;
        }

        /// <summary>
        /// returns its arguments multiplied with the program wide DPI scaling factor
        /// so it can calulate values to be used with non DPI aware controls like
        /// DataGridView Columns
        /// </summary>
        public static Size GetDpiScaledSize(int width, int height)
        {
            return new Size(Round.Int(DpiScaling * width), Round.Int(DpiScaling * height));
        }

        /// <summary>DPI scaled size - based on default DPI</summary>
        public static Size GetDpiScaledSize(Size size)
        {
            return new Size(Round.Int(DpiScaling * size.Width), Round.Int(DpiScaling * size.Height));
        }

        /// <summary>Unlike GetDpiScaledSize undoes the scaling done by DPI scaling.</summary>
        public static Size GetDpiUnscaledSize(Size size)
        {
            return new Size(Round.Int(size.Width / DpiScaling), Round.Int(size.Height / DpiScaling));
        }
        /// <summary>DPI scaled point location - based on default DPI</summary>
        public static Point GetDpiScaledLocation(int x, int y)
        {
            return new Point(Round.BiggerInt(DpiScaling * x), Round.BiggerInt(DpiScaling * y));
        }

        /// <summary>DPI scaled point location - based on default DPI</summary>
        public static Point GetDpiScaledLocation(Point point)
        {
            return new Point(Round.BiggerInt(DpiScaling * point.X), Round.BiggerInt(DpiScaling * point.Y));
        }

        /// <summary>Unlike GetDpiScaledLocation undoes the scaling done by DPI scaling.</summary>
        public static Point GetDpiUnscaledLocation(Point point)
        {
            return new Point(Round.BiggerInt(point.X / DpiScaling), Round.BiggerInt(point.Y / DpiScaling));
        }

        /// <summary>DPI scaling fixes the size of a splitter container by default</summary>
        public static void SetDpiScaledSplitterDistance(SplitContainer splitContainer)
        {
            try
            {
                if (splitContainer.FixedPanel == FixedPanel.Panel2)
                {
                    // Panel2 keeps its scaled size. With Height 600, SplitterDistance 400 and
                    // DpiScaling 1.5, panel 2 grows from 200 to 300 and the distance becomes 300.
                    // With FixedPanel None nothing changes.
                    if (splitContainer.Orientation == Orientation.Horizontal)
                        splitContainer.SplitterDistance = splitContainer.Height - (int)(DpiScaling * (splitContainer.Height - splitContainer.SplitterDistance));
                    else
                        splitContainer.SplitterDistance = splitContainer.Width - (int)(DpiScaling * (splitContainer.Width - splitContainer.SplitterDistance));
                }
                else
                    if (splitContainer.FixedPanel == FixedPanel.Panel1)
                    {
                        // Panel1's size is the distance itself: 200 becomes 300 at 1.5.
                        splitContainer.SplitterDistance = Round.Int(DpiScaling * splitContainer.SplitterDistance);
                    }
            }
            catch (Exception ex)
            {
                // The SplitterDistance setter throws for values that the container size and panel
                // minimum sizes do not allow; the old distance then stays.
                GlobalLog.LogWarning(ex, "Could not set DPI scaled splitter distance.");
            }
        }

        /// <summary>please be aware that this method resets the SplitterDistance to the given value. This value is scaled.</summary>
        public static void SetDpiScaledSplitterDistance(SplitContainer splitContainer, int dist)
        {
            try
            {
                // dist is in 96-DPI pixels: 200 becomes 250 at 1.25.
                splitContainer.SplitterDistance = Round.Int(DpiScaling * dist);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Could not set DPI scaled splitter distance.");
            }
        }

        /// <summary>gets a dpi scalded version of bmp (for icons and images)</summary>
        public static Image GetDpiScaledImage(Image bmp)
        {
            // Below 1.3, so up to 125 %, the same image instance is returned. Above that, the
            // caller gets a new Bitmap it owns, e.g. 16×16 becomes 24×24 at 1.5.
            if (DpiScaling < 1.3f)
                return bmp; // don't scale small images (most of them are icons and they look nicer when they are not scaled)
            return new Bitmap(bmp, new Size((int)(DpiScaling * bmp.Width), (int)(DpiScaling * bmp.Height)));
        }

        /// <summary>scales the fixed pixel width of columns without auto sizing (AutoSizeMode None) to match the current DPI</summary>
        public static void ScaleColumns(DataGridViewColumnCollection columns)
        {
            // Each call multiplies the widths again, so call it once per grid. Columns with any
            // auto-size mode size themselves.
            if (DpiScaling != 1)
                foreach (DataGridViewColumn col in columns)
                {
                    if (col.AutoSizeMode == DataGridViewAutoSizeColumnMode.None)
                    {
                        col.Width = (int)(col.Width * DpiScaling);
                    }
                }
        }

        /// <summary>Call this method after instantiating the designer components (e.g. after InitializeComponent()) to fix issues with resizing of forms done by DPI scaling.</summary>
        public static void FixDpiScalingIssues(this Form control)
        {
            if (DpiScaling == 1)
                return;
            control.SuspendLayout();
            // Not idempotent: a second call shrinks fonts again and rescales images, status bar
            // widths and splitter distances once more.
            fixDpiScalingIssues(control, new UniqueList<Font>(1));
            control.ResumeLayout(false);
        }
        /// <summary>Call this method after instantiating the designer components (e.g. after InitializeComponent()) to fix issues with resizing of forms done by DPI scaling.</summary>
        public static void FixDpiScalingIssues(this UserControl control)
        {
            if (DpiScaling == 1)
                return;
            control.SuspendLayout();
            fixDpiScalingIssues(control, new UniqueList<Font>(1));
            control.ResumeLayout(false);
        }

        /// <summary>DPI scaling fixes the size of a status bar</summary>
        public static void SetDpiScaledStatusBarPanelWidth(StatusStrip statusBar)
        {
            try
            {
                foreach (var labelCol in statusBar.Items.OfType<ToolStripStatusLabel>())
                {
                    // Spring labels take the remaining space and are left alone. As with
                    // ScaleColumns, each call scales again.
                    if (!labelCol.Spring)
                        labelCol.Width = Round.Int(DpiScaling * labelCol.Width);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Could not set DPI scaled status bar width.");
            }
        }

        /// <summary>fixes DPI effects more or less</summary>
        private static void fixDpiScalingIssues(Control control, UniqueList<Font> adjustedFonts)
        {
            var button = control as ButtonBase;
            if (button != null && button.Image != null)
                button.Image = GetDpiScaledImage(button.Image);

            // Each distinct font is replaced once. The new font goes into adjustedFonts, so
            // children that inherit it from their parent are skipped; otherwise they would shrink
            // again at every nesting level.
            if (control.Font != null && !adjustedFonts.Contains(control.Font))
            {
                var font = control.Font;
                // Example: a 9 pt font becomes 8.55 pt.
                var newFont = new Font(font.FontFamily, 0.95f * font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
                adjustedFonts.Add(newFont);
                control.Font = newFont;
            }

            var stb = control as StatusStrip;
            if (stb != null)
                SetDpiScaledStatusBarPanelWidth(stb);

            var splitC = control as SplitContainer;
            if (splitC != null)
                SetDpiScaledSplitterDistance(splitC);

            foreach (Control contr in control.Controls)
                fixDpiScalingIssues(contr, adjustedFonts);
        }

        /// <summary>Handles unhandled exceptions: shows them to the user and exits the application afterwards</summary>
        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed object and need not be an Exception, so a placeholder
                // exception is shown in that case.
                var ex = e.ExceptionObject as Exception;
                if (ex == null)
                    ex = new Exception("Unhandled Exception");
                GuiHelpers.ShowDialogEx(new ExceptionForm(ex, "Unhandled Exception", false));// wait until information is read by the user
            }
            finally
            {
                // The application exits even when showing the dialog throws.
                Application.Exit();
            }
        }

        /// <summary>Handle exceptions in the gui thread</summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Ignore is the fallback, so a failure to show the dialog keeps the application
            // running; only Abort exits.
            DialogResult dr = DialogResult.Ignore;
            try
            {
                dr = GuiHelpers.ShowDialogEx(new ExceptionForm(e.Exception, "Application Error"));// wait until information is read by the user
            }
            finally
            {
                if (dr == DialogResult.Abort)
                    Application.Exit();
            }
        }

        /// <summary>Gets/sets the standard form icon to be used for normal windows. If the windows has a system icon set and the icon has not changed this icon is displayed. If it is set we handle the icon setting for some reasons</summary>
        public static Icon DefaultFormIcon
        {
            get { return defaultFormIcon; }
        }

        static Icon defaultFormIcon;

        static IntPtr standardFormIconHandle;

        /// <summary>see http://stackoverflow.com/questions/404358/can-i-get-textbox-and-combobox-info-from-hwndcombobox </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        static extern IntPtr SendMessageCb(IntPtr hWnd, int msg, IntPtr wp, out COMBOBOXINFO lp);

        [DllImport("user32")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, int flags);

        [DllImport("user32")]
        static extern bool GetWindowRect(IntPtr hWnd, out RECT rc);

        private struct COMBOBOXINFO
        {
            public int cbSize;
            public RECT rcItem, rcButton;
            public int buttonState;
            public IntPtr hwndCombo, hwndEdit, hwndList;
        }

        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        /// <summary>replaces the standard form icon to be used for normal windows. If the windows has a system icon set and the icon has not changed this icon is displayed. If it is set we handle the icon setting for some reasons</summary>
        public static void ReplaceDefaultFormIconWith(Icon _icon)
        {
            if (_icon != null)
            {
                //figure out the handle of the standard icon once:
                var form = new Form();
                // The handle is read before the throwaway form is disposed.
                // CheckFormIconAndTabOrder compares each form's icon handle against it.
                standardFormIconHandle = form.Icon.Handle;

                form.Dispose();
            }
            else
                standardFormIconHandle = IntPtr.Zero;

            // Null clears both the icon and the handle, which turns off icon replacement in
            // CheckFormIconAndTabOrder.
            defaultFormIcon = _icon;
        }

        /// <summary>checks the handle of the form if the icon is the default one (and if so) replaces it with the LibGo Window icon</summary>
        public static void CheckFormIcon(Form form)
        {
            CheckFormIconAndTabOrder(form, TabOrderManager.TabScheme.None);
        }

        /// <summary>checks the handle of the form if the icon is the default one (and if so) replaces it with the LibGo Window icon, also checks the TAB order</summary>
        public static void CheckFormIconAndTabOrder(this Form form, TabOrderManager.TabScheme tabScheme = TabOrderManager.TabScheme.AcrossFirst)
        {
            if (defaultFormIcon != null)
            {
                //need to check ShowInTaskBar also - because icon may be changed after opening the form:
                if (form.ShowInTaskbar || form.ShowIcon)
                    //if it still is the system icon - replace it with our icon
                    if (form.Icon.Handle == standardFormIconHandle)
                    {
                        // Only a form still showing the default icon captured in
                        // ReplaceDefaultFormIconWith matches. A form shown only in the taskbar
                        // also gets ShowIcon switched on, so the icon appears there.
                        if(!form.ShowIcon) form.ShowIcon=true;
                        form.Icon = defaultFormIcon;
                    }
            }
            // This applies to every form passed through here; set HideSizeGripForAuto to false to
            // keep Auto.
            if (HideSizeGripForAuto && form.SizeGripStyle == SizeGripStyle.Auto)
                form.SizeGripStyle = SizeGripStyle.Hide;
            CheckTabOrder(form, tabScheme);
        }
        /// <summary>hides the size grip of forms whose SizeGripStyle is Auto</summary>
        public static bool HideSizeGripForAuto = true;

        /// <summary>sets the TAB order of form</summary>
        public static void CheckTabOrder(this Control container, TabOrderManager.TabScheme tabScheme = TabOrderManager.TabScheme.AcrossFirst)
        {
            try
            {
                // Failures are logged and the existing tab order stays.
                var tom = new TabOrderManager(container);
                tom.SetTabOrder(tabScheme);
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "Could not set TAB order.");
            }
        }

        /// <summary>shows a form of the same type as the parent on top of it using the right title icon. Only the form and the constructor will have to match</summary>
        public static void ShowOnTopOf(this Form form, Form parent, FormLocationAndSize formLocationAndSize)
        {
            // follow the changes of the windows settings (resolution change may also change location and size
            if (formLocationAndSize != null)
                new SaveFormLocationAndSizeHelper(form, formLocationAndSize);

            // The helper created above must run before this check. When a stored position exists
            // it switches StartPosition to Manual, which skips this centering branch so the
            // remembered location wins.
            if (form.StartPosition == FormStartPosition.CenterParent && parent != null && !parent.IsDisposed)
            {
                ShowAtCenterOf(form, parent);
                return;
            }

            CheckFormIconAndTabOrder(form);

            form.Show(parent);
        }

        /// <summary>restores and tracks the location and size of a form</summary>
        public class SaveFormLocationAndSizeHelper
        {
            private readonly Form form;
            private readonly FormLocationAndSize formLocationAndSize;

            public SaveFormLocationAndSizeHelper(Form form, FormLocationAndSize formLocationAndSize)
            {
                this.form = form;
                this.formLocationAndSize = formLocationAndSize;

                // Without stored bounds the form opens as designed. The handlers below still
                // record its bounds so the next instance of the type can reuse them.
                if (this.formLocationAndSize.IsSet)
                {
                    this.form.StartPosition = FormStartPosition.Manual;
                    // Normal state is set before Size and Location so both apply to the restore
                    // bounds; Maximized is reapplied afterwards if it was stored.
                    this.form.WindowState = FormWindowState.Normal;

                    //set form to correct size first. (needed in case it's in a minimized state)
                    if (!this.formLocationAndSize.Size.IsEmpty)
                    {
                        // Fixed-border forms keep their designed size; only their location is
                        // restored.
                        if (this.form.FormBorderStyle == FormBorderStyle.Sizable || this.form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
                        {
                            this.form.Size = this.formLocationAndSize.Size;
                        }
                    }
                    // Size is set before this so the clamp uses the final size.
                    this.form.Location = CheckFormLocation(formLocationAndSize.Location, this.form.Size);

                    if (formLocationAndSize.WindowState == FormWindowState.Maximized)
                    {
                        // Without a maximize box the form opens normal even if it was closed
                        // maximized.
                        if (this.form.MaximizeBox)
                        {
                            this.form.WindowState = FormWindowState.Maximized;
                        } 
                    }
                }

                // These subscriptions are the only reference to the helper and keep it alive as
                // long as the form. form_Closed removes them so it can be collected.
                this.form.SizeChanged += this.form_LocationOrSizeChanged;
                this.form.Move += this.form_LocationOrSizeChanged;
                this.form.FormClosed += this.form_Closed;
            }

            private void form_LocationOrSizeChanged(object sender, EventArgs e)
            {
                // Only normal-state bounds are recorded, so maximizing or minimizing never
                // overwrites the restore size and location.
                if (form.WindowState == FormWindowState.Normal)
                {
                    formLocationAndSize.Location = form.Location;
                    formLocationAndSize.Size = form.Size;
                    formLocationAndSize.IsSet = true;
                }
            }

            private void form_Closed(object sender, FormClosedEventArgs e)
            {
                // The state is saved only on close, and only Maximized is reapplied when the next
                // instance opens.
                formLocationAndSize.WindowState = form.WindowState;
                this.form.SizeChanged -= this.form_LocationOrSizeChanged;
                this.form.Move -= this.form_LocationOrSizeChanged;
                this.form.FormClosed -= this.form_Closed;
            }
        }

        //this will allow to set every new opened form of the same type to the same location and size
        private static readonly Dictionary<Type, FormLocationAndSize> storedFormLocations = new Dictionary<Type, FormLocationAndSize>();

        /// <summary>shows a form of the same type as the parent on top of it using the right title icon. Only the form and the constructor will have to match - this will allow to set every new opened form of the same type to the same location and size</summary>
        public static void ShowOnTopOf(this Form form, Form parent)
        {
            var type = form.GetType();
            FormLocationAndSize formLocationAndSize = null;
            lock (storedFormLocations)
            {
                // One FormLocationAndSize per form type, kept in memory for the life of the
                // process and shared by every later instance of that type.
                if (!storedFormLocations.TryGetValue(type, out formLocationAndSize))
                {
                    formLocationAndSize = new FormLocationAndSize();
                    storedFormLocations.Add(type, formLocationAndSize);
                }
            }

            form.ShowOnTopOf(parent, formLocationAndSize);
        }

        /// <summary>shows a form on top of the active form, see ShowOnTopOf(Form, Form)</summary>
        public static void ShowOnTopOf(this Form form)
        {
            form.ShowOnTopOf(GetActiveForm());
        }

        /// <summary>the active form of the application, else its last open visible form (null if there is none)</summary>
        public static Form GetActiveForm()
        {
            return Form.ActiveForm ?? Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
        }

        /// <summary>shows a form of the same type as the parent on top of it using the right title icon</summary>
        public static void ShowAt(this Form form, Form parent, Point pnt)
        {
            // The clamp uses the form's current size, so set Size before calling.
            pnt = CheckFormLocation(pnt, form.Size);
            form.Location = pnt;
            form.StartPosition = FormStartPosition.Manual;
            CheckFormIconAndTabOrder(form);
            form.Show(parent);
        }

        /// <summary>slides the Point to the nearest allowed loaction within VirtualScreen</summary>
        public static Point CheckFormLocation(Point pnt, Size size)
        {
            var vs = SystemInformation.VirtualScreen;

            // Right and bottom are clamped before left and top, so a form larger than the virtual
            // screen ends at 0. Example: virtual width 1920 and a form 800 wide at X 1500 moves to
            // X 1120.
            if (pnt.X + size.Width > vs.Width)
                pnt.X = vs.Width - size.Width;
            if (pnt.Y + size.Height > vs.Height)
                pnt.Y = vs.Height - size.Height;
            if (pnt.X < 0)
                pnt.X = 0;
            if (pnt.Y < 0)
                pnt.Y = 0;

            // ensure that the window is not to far off. at least 100 pixels (or the whole size) in each direction have to be on a screen
            if (!IsOnScreen(new Rectangle(pnt, size)))
                pnt = Screen.PrimaryScreen.WorkingArea.Location;// reset to default

            return pnt;
        }

        /// <summary>ensure that the window is not to far off. at least 100 pixels (or the whole size) in each direction have to be within the working area of a screen</summary>
        public static bool IsOnScreen(Rectangle rect)
        {
            // Example: an 800×600 window needs a 100×100 overlap with one working area, while a
            // 60×40 window needs all of itself inside. Overlaps on different screens are not added
            // up.
            int minWidth = Math.Min(100, rect.Width);
            int minHeight = Math.Min(100, rect.Height);
            foreach (var scr in Screen.AllScreens)
            {
                if (rect.IntersectsWith(scr.WorkingArea))
                {
                    var sect = rect;
                    sect.Intersect(scr.WorkingArea);
                    if (sect.Width >= minWidth && sect.Height >= minHeight)
                        return true;
                }
            }
            return false;
        }

        /// <summary>shows a form of the same type as the parent on top of it using the right title icon</summary>
        public static void ShowAtWithSize(this Form form, Form parent, Point? pnt, Size? size)
        {
            CheckFormIconAndTabOrder(form);
            if (size != null)
                form.Size = size.Value;
            if (pnt != null)
            {
                pnt = CheckFormLocation(pnt.Value, form.Size); // including size now!
                form.Location = pnt.Value;
                form.StartPosition = FormStartPosition.Manual;
                form.Show(parent);
            }
            else
            {
                // With a null parent, ShowAtCenterOf just shows the form at its own StartPosition.
                ShowAtCenterOf(form, parent);
            }
        }

        /// <summary>shows a form of the same type as the parent on top of it using the right title icon</summary>
        public static void ShowAtCenterOf(this Form form, Form parent)
        {
            if (parent != null)
            {
                // get the parent form first
                while (parent.ParentForm != null)
                    parent = parent.ParentForm;

                // Example: a parent at (100, 100) sized 1000×800 and a form of 400×300 give (400,
                // 350). A form larger than its parent gets a smaller position, which ShowAt then
                // clamps through CheckFormLocation.
                Point pnt = new Point(
                    parent.Location.X + (parent.Width - form.Width) / 2,
                    parent.Location.Y + (parent.Height - form.Height) / 2
                    );

                ShowAt(form, parent, pnt);
            }
            else
            {
                CheckFormIconAndTabOrder(form);
                form.Show(parent);
            }
        }

        /// <summary>shows a form of the same type above and to the left of the parent using the right title icon</summary>
        public static void ShowTopLeftOf(this Form form, Form parent)
        {
            if (parent != null)
            {
                // The form's corner lands 50 pixels right of and below the parent's top-left
                // corner, without screen clamping.
                form.Location = new Point(parent.Location.X + 50, parent.Location.Y + 50);
                form.StartPosition = FormStartPosition.Manual;
            }

            CheckFormIconAndTabOrder(form);

            form.Show(parent);
        }

        /// <summary>
        /// shows the dialog, but hides any processBar
        /// returns the dialog-result
        /// </summary>        
        public static System.Windows.Forms.DialogResult ShowDialogEx(this CommonDialog dialog)
        {
            // The HideProcessDialog scope ends when ShowDialog returns or throws, so the hiding
            // lasts only for the modal call.
            using (ProcessInfo.HideProcessDialog())
                return dialog.ShowDialog();
        }

        /// <summary>
        /// shows the dialog, but hides any processBar
        /// returns the dialog-result
        /// </summary>        
        public static System.Windows.Forms.DialogResult ShowDialogEx(this CommonDialog dialog, IWin32Window owner)
        {
            using (ProcessInfo.HideProcessDialog())
                return dialog.ShowDialog(owner);
        }

        /// <summary>
        /// shows the dialog, but hides any processBar
        /// returns the dialog-result
        /// </summary>        
        public static System.Windows.Forms.DialogResult ShowDialogEx(this Form dialog)
        {
            CheckFormIconAndTabOrder(dialog);
            using (ProcessInfo.HideProcessDialog())
                return dialog.ShowDialog();
        }

        /// <summary>
        /// shows the dialog, but hides any processBar
        /// returns the dialog-result
        /// </summary>        
        public static System.Windows.Forms.DialogResult ShowDialogEx(this Form dialog, IWin32Window owner)
        {
            CheckFormIconAndTabOrder(dialog);
            using (ProcessInfo.HideProcessDialog())
                return dialog.ShowDialog(owner);
        }

        /// <summary>shows the dialog, but hides any processBar, sets StartPosition to FormStartPosition.Manual and places the form above and to the left of the relative control. Returns the dialog-result</summary>
        public static System.Windows.Forms.DialogResult ShowDialogTopLeftOf(this Form dialog, System.Windows.Forms.Control relativeControl, IWin32Window owner)
        {
            if (relativeControl != null)
            {
                var scrPnt = relativeControl.PointToScreen(relativeControl.Location);
                dialog.Location = new System.Drawing.Point(scrPnt.X + 50, scrPnt.Y + 50);
                dialog.StartPosition = FormStartPosition.Manual;
            }

            CheckFormIconAndTabOrder(dialog);
            using (ProcessInfo.HideProcessDialog())
                return dialog.ShowDialog(owner);
        }

        /// <summary>
        /// shows the dialog, but hides any processBar, disposes the form when done
        /// returns the dialog-result
        /// </summary>        
        public static System.Windows.Forms.DialogResult ShowAndDisposeDialog(this Form dialog, IWin32Window owner)
        {
            CheckFormIconAndTabOrder(dialog);
            System.Windows.Forms.DialogResult result;
            using (ProcessInfo.HideProcessDialog())
                result = dialog.ShowDialog(owner);
            // The form is disposed on return; read whatever is needed from it inside the dialog,
            // since only the result survives.
            dialog.Dispose();
            return result;
        }

        /// <summary>calls CheckFormIconAndTabOrder and then show(). Adding this method makes it possible to retain the correct "ShowEx"-call pattern for both modal and modeless forms</summary>
        public static void ShowEx(this System.Windows.Forms.Form form)
        {
            CheckFormIconAndTabOrder(form);
            form.Show();
        }

        /// <summary>works for multi line and single line strings</summary>
        public static string GetUserString(string name, string defaultVal, bool multiLine = false, bool wordWrap = false, CharacterCasing characterCasing = CharacterCasing.Normal, string helpTopic = null)
        {
            // Null means cancelled, as opposed to an empty string accepted with OK.
            if (multiLine)
            {
                var frm = new GetMultiLineStringForm(name, null, defaultVal, false, wordWrap, characterCasing, helpTopic);
                if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
                    return frm.TextString;
            }
            else
            {
                var frm = new GetStringForm(name, defaultVal, characterCasing, helpTopic);
                if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
                    return frm.TextString;
            }
            return null;
        }

        /// <summary>Get value in a GetNumberForm</summary>
        public static double GetUserNumber(string name, double defaultVal, string helpTopic = null)
        {
            var frm = new GetNumberForm(name, defaultVal, helpTopic);
            if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
                return frm.number;
            // Cancel returns defaultVal, which looks the same as accepting it;
            // GetUserNumberOrException tells the two apart.
            return defaultVal;
        }

        /// <summary>Get value in a GetNumberForm or throw if cancelled</summary>
        public static double GetUserNumberOrException(string name, double defaultVal, string helpTopic = null)
        {
            var frm = new GetNumberForm(name, defaultVal, helpTopic);
            if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
                return frm.number;
            throw new OperationCanceledException();
        }

        /// <summary>Get a DVector3 in a DVector2Form or DVector3Form</summary>
        public static DVector3 GetUserCoordinate(string title, DVector3 def, bool zaware)
        {
            if (zaware)
            {
                var frm = new GetDVector3Form(title, def);
                GuiHelpers.ShowDialogEx(frm);
                return frm.Vector;
            }
            else
            {
                var frm = new GetDVector2Form(title, def.getVec2(), null);
                GuiHelpers.ShowDialogEx(frm);
                // The 2D dialog edits X and Y only; def.Z is passed through unchanged.
                return new DVector3(ref frm.Vector, def.Z);
            }
        }
        /// <summary>Get a DVector3 in a DVector2WithInfoForm or DVector3WithInfoForm</summary>
        public static DVector3 GetUserCoordinateWithInfo(string title, string info, DVector3 def, bool zaware)
        {
            if (zaware)
            {
                var frm = new GetDVector3WithInfoForm(title, info, def);
                GuiHelpers.ShowDialogEx(frm);
                return frm.Vector;
            }
            else
            {
                var frm = new GetDVector2WithInfoForm(title, info, def.getVec2());
                GuiHelpers.ShowDialogEx(frm);
                return new DVector3(ref frm.Vector, def.Z);
            }
        }

        /// <summary>get a string in a SelectForm</summary>
        public static string GetUserStringFromComboBox(string name, List<string> values, int preSelected = -1, bool exclusive = true, string helpTopic = null)
        {
            var frm = new SelectForm(name, null, values, preSelected, exclusive, helpTopic);
            // Null means cancelled.
            return GuiHelpers.ShowDialogEx(frm) == DialogResult.OK ? frm.SelectedString : null;
        }

        /// <summary>Shows a PropertyBagEditor for the PropBag settings</summary>
        public static bool GetProperties(string title, bool warnEmpty, bool showHelp, PropBag propBag)
        {
            var frm = new GetPropertiesForm(title, warnEmpty, showHelp, propBag);
            return GuiHelpers.ShowDialogEx(frm) == DialogResult.OK;
        }

        /// <summary>Shows a PropertyBagEditor for the settings object</summary>
        public static bool GetProperties(string title, bool warnEmpty, bool showHelp, object settings, ILocalizedProperties localization = null)
        {
            var propertiesBag = new PropBag();
            propertiesBag.addProperties(settings, null, title);
            if (localization != null)
                propertiesBag.Localize(localization);

            var frm = new GetPropertiesForm(title, warnEmpty, showHelp, propertiesBag);
            return GuiHelpers.ShowDialogEx(frm) == DialogResult.OK;
        }

        /// <summary>get a string in a SelectForm</summary>
        public static string GetUserStringFromComboBox(string title, string label, List<string> values, int preSelected = -1, bool exclusive = true, string helpTopic = null)
        {
            var frm = new SelectForm(title, label, values, preSelected, exclusive, helpTopic);
            return GuiHelpers.ShowDialogEx(frm) == DialogResult.OK ? frm.SelectedString : null;
        }

        /// <summary>removes all restore directory keys except DefaultDataDirectory and ProjectDirectory</summary>
        public static void ResetLastUsedDirectories()
        {
            lock (restoredDirectories)
            {
                // ToList snapshots the keys, because removing entries while enumerating Keys
                // throws. The two protected keys survive, matching StoreDirectory.
                foreach (var key in restoredDirectories.Keys.Where((k) => !DefaultDataDirectoryRestoreKeyName.Equals(k) && !ProjectDirectoryRestoreKeyName.Equals(k)).ToList())
                    restoredDirectories.Remove(key);
            }
        }

        /// <summary>Opens a file dialog, stores and restores the last used directory. Leaves the filterIndex at 1 if filterIndex has an illegal value.</summary>
        public static string BrowseFile(string filter, int filterIndex, string initialDirectory, string restoreKey = null, string initalFile = null)
        {
            var ofd = new OpenFileDialog();
            if (!string.IsNullOrEmpty(filter))
            {
                ofd.Filter = filter;
                // FilterIndex is one-based and starts at 1, so only larger values are set; 0,
                // negative values and 1 all select the first filter.
                if (filterIndex > 1)
                    ofd.FilterIndex = filterIndex;
            }

            // An existing initial file opens the dialog in its own folder, so the restored
            // directory is not applied then.
            if (!string.IsNullOrEmpty(initalFile) && File.Exists(initalFile))
                ofd.FileName = initalFile;
            else
                //always set a dialog initial directory if none is set
                setFileDialogInitialDirectory(restoreKey, initialDirectory, ofd);

            // RestoreDirectory makes the dialog put the process's current directory back
            // afterwards. The remembered folder is kept by StoreDirectoryOfFile instead.
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(ofd.FileName))
            {
                StoreDirectoryOfFile(restoreKey, ofd.FileName);
                return ofd.FileName;
            }
            return null;
        }

        /// <summary>Opens a file dialog, based on FileBrowseObject which allows to custom implement a handler, stores and restores the last used directory.</summary>
        public static string BrowseFile(FileBrowseObject fileBrowseObject)
        {
            // filterIndex 0 selects the first filter and no default directory is given, so only a
            // restored directory applies.
            return BrowseFile(fileBrowseObject.Filter, 0, null, fileBrowseObject.RestoreKey);
        }

        /// <summary>same as OpenFileDialog, but with store and restore</summary>
        public static string[] BrowseFiles(string filter, int filterIndex, string initialDirectory, string restoreKey)
        {
            var ofd = new OpenFileDialog();
            if (!string.IsNullOrEmpty(filter))
            {
                ofd.Filter = filter;
                if (filterIndex > 1)
                    ofd.FilterIndex = filterIndex;
            }
            setFileDialogInitialDirectory(restoreKey, initialDirectory, ofd);
            ofd.RestoreDirectory = true;
            ofd.Multiselect = true;
            // Returns null, not an empty array, on cancel. The directory of the first selected
            // file is stored, since a multi-selection comes from one folder.
            if (ofd.ShowDialogEx() == DialogResult.OK && ofd.FileNames.Length > 0 && !string.IsNullOrEmpty(ofd.FileNames[0]))
            {
                StoreDirectoryOfFile(restoreKey, ofd.FileNames[0]);
                return ofd.FileNames;
            }
            return null;
        }

        /// <summary>Opens a file dialog, stores and restores the last used directory.</summary>
        public static string BrowseSaveFile(string filter, string defaultExt, string initialDirectory, string restoreKey, string initalFile, bool suggestFreeFileName = true, bool overWritePrompt = true, string title = null)
        {
            // Both "tif" and ".tif" are accepted; the dot is added back wherever it is needed.
            defaultExt = defaultExt?.TrimStart('.');
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.AddExtension = true;
            if (!string.IsNullOrEmpty(title))
            {
                sfd.Title = title;
            }
            sfd.OverwritePrompt = overWritePrompt;
            if (!string.IsNullOrEmpty(filter))
            {
                sfd.Filter = filter;
                //try to figure out the correct filter index:
                if (!string.IsNullOrEmpty(defaultExt))
                {
                    // FilterIndex is one-based; 0 (no match) and -1 (error) leave it at the
                    // default 1.
                    var idx = GetMatchingFilterIndex("." + defaultExt, filter);
                    if (idx >= 1) sfd.FilterIndex = idx;
                }
            }
            if (!string.IsNullOrEmpty(defaultExt))
                sfd.DefaultExt = defaultExt;// needed to get proper file extension if no filter was provided

            // The initial directory is set before the file name so getFreeFilePath below can use
            // sfd.InitialDirectory.
            setFileDialogInitialDirectory(restoreKey, initialDirectory, sfd);

            if (!string.IsNullOrEmpty(initalFile))
            {
                if (!string.IsNullOrEmpty(defaultExt))
                {
                    // make sure that the file name is not set to wondows internal also and or wrong extension
                    if (initalFile.EndsWith(defaultExt, StringComparison.InvariantCultureIgnoreCase))
                        initalFile = Path.GetFileNameWithoutExtension(initalFile);
                    // The default extension is stripped first so it is not doubled: "report.tif"
                    // with "tif" becomes "report". The name is then rebuilt with "." + defaultExt:
                    // through FileHelpers.getFreeFilePath when suggestFreeFileName is set and the
                    // initial directory is known, by plain appending otherwise.
                    if (suggestFreeFileName && !string.IsNullOrWhiteSpace(sfd.InitialDirectory))
                        initalFile = Path.GetFileName(QUARONEX.LibGo.Helpers.FileHelpers.getFreeFilePath(sfd.InitialDirectory, initalFile, "." + defaultExt, false));
                    else
                        initalFile += "." + defaultExt;
                }
                sfd.FileName = initalFile;
            }
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(sfd.FileName))
            {
                //Check if the chosen filename and the given filter ( no default extension is added here any more, the file dialog will add it if required
                if (!IsValidExtensionsForFilter(Path.GetExtension(sfd.FileName), filter))
                {
                    // Only a result of 0 from GetMatchingFilterIndex rejects the name. An empty
                    // filter, a filter containing *.* and a file name without extension all pass.
                    MessageBoxEx.Show(ResLibGoStrings.SaveFile_InvalidExtension, ResLibGoStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return null;
                }
                // The directory is remembered only for an accepted name. Cancelling or a rejected
                // extension leaves the stored directory unchanged.
                StoreDirectoryOfFile(restoreKey, sfd.FileName);
                return sfd.FileName;
            }
            return null;
        }

        /// <summary>get the index of the filter matching the file extension - 0 if not found -1 if an error has occured</summary>
        /// <param name="ext">the file extension (beginning with a dot)</param>
        /// <param name="filter">the file dialog filter</param>
        /// <returns>returns the index - 0 if not found -1 if something went wrong</returns>
        public static int GetMatchingFilterIndex(string ext, string filter)
        {
            try
            {
                if (string.IsNullOrEmpty(ext) || string.IsNullOrEmpty(filter)) return -1;
                // A filter is "description|patterns|description|patterns", so patterns sit at odd
                // indices. Example: "Text|*.txt|Images|*.png;*.jpg" with ".jpg" matches at i = 3
                // and returns 1 + 3/2 = 2, the one-based FilterIndex.
                var s = filter.Split('|');
                for (int i = 1; i < s.Length; i += 2)
                {
                    foreach (var f in s[i].Split(';'))
                    {
                        var fe = Path.GetExtension(f);
                        // "*.*" yields ".*" and matches any extension, so a catch-all entry placed
                        // before the real one wins.
                        if (string.Equals(fe, ".*", StringComparison.OrdinalIgnoreCase) || string.Equals(fe, ext, StringComparison.OrdinalIgnoreCase))
                            return (1 + (i / 2));
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
                return -1;
            }
        }

        /// <summary>checks whether a certain extension is included in the filter</summary>
        /// <param name="ext">the file extension (beginning with a dot)</param>
        /// <param name="filter">the file dialog filter</param>
        public static bool IsValidExtensionsForFilter(string ext, string filter)
        {
            // Only 0 (no match) is invalid. -1, returned for an empty extension or filter or on an
            // error, counts as valid.
            if (GetMatchingFilterIndex(ext, filter) == 0)
                return false;
            return true;
        }

        /// <summary>Opens a file dialog, based on FileBrowseObject which allows to custom implement a handler, stores and restores the last used directory.</summary>
        public static string BrowseSaveFile(FileBrowseObject fileBrowseObject)
        {
            return BrowseSaveFile(fileBrowseObject.Filter, fileBrowseObject.DefaultExtension, null, fileBrowseObject.RestoreKey, null);
        }
        /// <summary>Opens a directory dialog, stores and restores the last used directory.</summary>
        public static string BrowseDirectory(string initialDirectory, string restoreKey, bool showNewFolderButton = false, string description = null)
        {
            var vfbd = new VistaFolderBrowserDialog();
            initialDirectory = GetInitialDirectory(restoreKey, initialDirectory);
            if (initialDirectory != null)
                vfbd.SelectedPath = QUARONEX.LibGo.Helpers.FileHelpers.GetFullPathSafe(initialDirectory);
            vfbd.ShowNewFolderButton = showNewFolderButton;
            if (!string.IsNullOrEmpty(description))
                vfbd.Description = description;

            if (vfbd.ShowDialogEx() == DialogResult.OK && !string.IsNullOrEmpty(vfbd.SelectedPath))
            {
                // The selected folder itself is stored, not its parent as for files.
                StoreDirectory(restoreKey, vfbd.SelectedPath);
                return vfbd.SelectedPath;
            }
            return null;
        }

        /// <summary>determines and stores the directory of the given filePath for restoring it in further file dialogs with the same restore key</summary>
        public static void StoreDirectoryOfFile(string restoreKey, string filePath)
        {
            // Path.GetDirectoryName returns null for a root path such as "C:\", and StoreDirectory
            // ignores that.
            if (!string.IsNullOrEmpty(restoreKey) && !string.IsNullOrEmpty(filePath))
                StoreDirectory(restoreKey, Path.GetDirectoryName(filePath));
        }

        /// <summary>sets the given directory as a restored directory for further file dialogs with the same restore key</summary>
        public static void StoreDirectory(string restoreKey, string directory, bool evenProjectAndDefaultData = false)
        {
            if (!string.IsNullOrEmpty(restoreKey) && !string.IsNullOrEmpty(directory))
            {
                // The ProjectDirectory and DefaultDataDirectory keys are skipped unless
                // evenProjectAndDefaultData is true. So under RestoreKeyOption.Project or
                // DefaultDataDirectory, browsing never moves the remembered directory. Those two
                // keys change only through an explicit call with the flag or through
                // LoadStoredDirectoryKeys.
                if (evenProjectAndDefaultData || (!ProjectDirectoryRestoreKeyName.Equals(restoreKey) && !DefaultDataDirectoryRestoreKeyName.Equals(restoreKey)))
                {
                    lock (restoredDirectories)
                    {
                        // Insert or overwrite, so the last directory stored per key wins. Keys
                        // compare case-sensitively.
                        if (!restoredDirectories.TryAdd(restoreKey, directory))
                            restoredDirectories[restoreKey] = directory;
                    }
                }
            }
        }

        /// <summary>sets the initial directory for a file dialog</summary>
        /// <param name="restoreKey">the key of the restored directory</param>
        /// <param name="defaultDirectory">the default directory to fall back if the restore directory is not set</param>
        /// <param name="fileDialog">the dialog to set the initial directory for</param>
        private static void setFileDialogInitialDirectory(string restoreKey, string defaultDirectory, FileDialog fileDialog)
        {
            var directory = GetInitialDirectory(restoreKey, defaultDirectory);
            if (directory != null)
                fileDialog.InitialDirectory = QUARONEX.LibGo.Helpers.FileHelpers.GetFullPathSafe(directory);
        }

        /// <summary>Gets the restored directory for the given restoreKey or the defaultDirectory if none was restored</summary>
        public static string GetInitialDirectory(string restoreKey, string defaultDirectory)
        {
            //if known use the restored directory - otherwise the default directory:
            if (!string.IsNullOrEmpty(restoreKey))
                lock (restoredDirectories)
                {
                    string dir;
                    // A stored directory that no longer exists, or whose check throws, falls back
                    // to defaultDirectory. When neither is usable the result is null and the
                    // dialogs leave their directory unset.
                    if (restoredDirectories.TryGetValue(restoreKey, out dir) && !string.IsNullOrEmpty(dir))
                    {
                        try
                        {
                            // The existence check runs while the lock is held, so concurrent store
                            // and lookup calls wait for it.
                            if (QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(dir, 2000))
                                return dir;
                        }
                        catch
                        {
                        }
                    }
                }

            if (!string.IsNullOrEmpty(defaultDirectory))
            {
                try
                {
                    if (QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(defaultDirectory, 2000))
                        return defaultDirectory;
                }
                catch
                { }
            }
            return null;
        }

        /// <summary>Saves the dictionary of restoreKeys and restoreDirectories. (should be called after/before an operation which may have added/cleared restore keys/directories)</summary>
        public static void SaveStoredDirectoryKeys(string storedDirectoryKeyXml)
        {
            try
            {
                var configFileDirectory = Path.GetDirectoryName(storedDirectoryKeyXml);
                FileHelpers.CreateDirectory(configFileDirectory);
                var exportImp = new ExportImportSettings(configFileDirectory);
                var doc = XmlHelper.CreateEmptyDoc();
                var root = doc.CreateElement("StoredDirectoryKeys");
                doc.AppendChild(root);
                // Every key is written, including the protected ones. The lock covers only copying
                // into the document; the file is saved after it is released.
                lock (restoredDirectories)
                {
                    foreach (var kvp in restoredDirectories)
                    {
                        var data = XmlHelper.createNode(doc, root, "StoredDirectoryKey");
                        XmlHelper.exportAttribute(exportImp, doc, data, "Key", kvp.Key);
                        data.InnerText = kvp.Value;
                    }
                }
                doc.Save(storedDirectoryKeyXml);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller is not told that the keys were not saved.
                GlobalLog.LogWarning(ex);
            }
        }

        /// <summary>Loads dictionary of restoreKeys and restoreDirectories. (should be called in initializion of the program)</summary>
        public static void LoadStoredDirectoryKeys(string storedDirectoryKeyXml)
        {
            try
            {
                // A missing file is not an error; the dictionary stays as it is.
                if (!File.Exists(storedDirectoryKeyXml)) return;
                ExportImportSettings exportImp;
                // A file without a StoredDirectoryKeys root leaves root null. The resulting
                // exception is logged and nothing is loaded.
                var root = XmlHelper.LoadFromFile(storedDirectoryKeyXml, out exportImp).SelectSingleNode("StoredDirectoryKeys");
                lock (restoredDirectories)
                {
                    foreach (XmlNode data in root.SelectNodes("StoredDirectoryKey"))
                    {
                        string key = null;
                        // Directories already in memory win over the file, so keys stored before
                        // loading are kept. Unlike StoreDirectory, this also restores the
                        // ProjectDirectory and DefaultDataDirectory keys.
                        if (XmlHelper.importAttribute(exportImp, data, "Key", ref key) && !restoredDirectories.ContainsKey(key))
                            restoredDirectories.Add(key, data.InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
            }
        }

        /// <summary>helps to destruct the contex menu stip after it has been closed</summary>
        public static void DisposeContextMenuWhenClosed(this ContextMenuStrip cms)
        {// see http://stackoverflow.com/questions/4684254/dynamically-creating-a-context-menu-on-a-text-box-in-c-sharp
            // Dispose is posted with BeginInvoke so it runs after the Closed handlers have
            // returned, not while the strip is still raising the event. Each call adds one more
            // handler.
            cms.Closed += (sender, args) =>
                {
                    cms.BeginInvoke(new Action(cms.Dispose));
                };
        }

        /// <summary>adapts the drop down width of a combobox to the maximum text with plus an offset (so usually the scroll bar's width)</summary>
        public static void AdjustComboBoxDropDownWidth(this object sender, int offset = 0)
        {// see http://stackoverflow.com/questions/1024112/how-to-align-the-left-border-of-a-dropped-combo-box-to-the-left-border-of-the-c
         //and http://stackoverflow.com/questions/5983976/scroll-on-a-combo-box-windows-forms-control/5984101#5984101

            var tscomboBox = sender as ToolStripComboBox;
            // sender is object so the method can be wired directly as a DropDown event handler.
            if (tscomboBox != null)
                sender = tscomboBox.ComboBox;

            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // Starting at the control's width means the drop-down is never narrower than the
                // box.
                int width = comboBox.Width;
                try
                {
                    Font font = comboBox.Font;
                    // Room for the scroll bar is added only when the list holds more items than it
                    // shows at once.
                    int vertScrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;

                    using (Graphics g = comboBox.CreateGraphics())
                    {
                        foreach (object obj in comboBox.Items)
                        {
                            var s = comboBox.GetItemText(obj);

                            try
                            {
                                // An item whose measurement throws is skipped; the others still
                                // count.
                                var newWidth = (int)g.MeasureString(s, font).Width + vertScrollBarWidth + offset;
                                if (newWidth > width) width = newWidth;
                            }
                            catch (Exception ex)
                            {
                                GlobalLog.LogWarning(ex);
                            }
                        }
                        comboBox.DropDownWidth = width;
                    }
                    //but the drop down width does not allow the drop down to exceed the visible screen bounds
                    if (width > comboBox.Width)
                    {
                        var comBoxLocInScr = comboBox.PointToScreen(comboBox.Location);
                        var scr = Screen.FromPoint(comBoxLocInScr);

                        // The list is moved only when it fits the working area but would overflow
                        // its right edge. The move is posted with BeginInvoke so it runs after the
                        // current event handler has returned.
                        if (comboBox.DropDownWidth <= scr.WorkingArea.Width)
                        {
                            //we may not grow the drop down width any more - but we can move it to the left instead:
                            if (comBoxLocInScr.X + comboBox.DropDownWidth > scr.WorkingArea.Right)
                                comboBox.BeginInvoke(new Action(() =>
                                {
                                    // move the window (Dropdown is a ComboLBox with the subclass DropDownForm from ToolStripDropDown)
                                    // see http://stackoverflow.com/questions/20898800/move-newly-shown-form, http://stackoverflow.com/questions/1164636/how-to-use-pinvoke-and-getcomboboxinfo
                                    try
                                    {
                                        COMBOBOXINFO info = new COMBOBOXINFO();
                                        info.cbSize = Marshal.SizeOf(info);
                                        SendMessageCb(comboBox.Handle, /* CB_GETCOMBOBOXINFO */0x164, IntPtr.Zero, out info);
                                        RECT rc;
                                        GetWindowRect(info.hwndList, out rc);
                                        // Right-aligns the list with the working area: with Right
                                        // at 1920 and a list 500 wide, the left edge becomes 1420,
                                        // and the top stays.
                                        int xs = scr.WorkingArea.Right - (rc.Right - rc.Left);
                                        SetWindowPos(info.hwndList, IntPtr.Zero, xs, rc.Top, 0, 0, 0x0005 /* keep size and z-order: SWP_NOSIZE | SWP_NOZORDER */);
                                    }
                                    catch (Exception ex)
                                    {
                                        GlobalLog.LogWarning(ex);
                                    }
                                }));
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogWarning(ex);
                    // On failure, the widest width measured so far is still applied.
                    comboBox.DropDownWidth = width;
                }
            }
        }

        /// <summary>Adjust the width of the label column in a PropertyGrid control. Based on the undocumented internal arrangement of a property grid</summary>
        [Obsolete("Use MoveSplitterTo instead.")]
        public static void SetLabelColumnWidth(PropertyGrid grid, int width)
        {// http://stackoverflow.com/questions/3330455/how-to-set-the-width-of-the-label-column-in-a-propertygrid-control
            QUARONEX.LibGo.WinForms.Helpers.PropertyGridExtensions.MoveSplitterTo(grid, width);
        }

        /// <summary>Adjust the size of the help area in a PropertyGrid control. Based on the undocumented internal arrangement of a property grid</summary>
        public static void ResizeDescriptionArea(PropertyGrid grid, int lines)
        {// http://stackoverflow.com/questions/3330455/how-to-set-the-width-of-the-label-column-in-a-propertygrid-control
            try
            {
                foreach (object child in grid.Controls)
                {
                    var childtype = child.GetType();
                    // Only the first child with either internal type name is changed.
                    if ("DocComment" == childtype.Name || "HelpPane" == childtype.Name)
                    {
                        // GetProperty returns null when the member does not exist, and SetValue
                        // then throws. The catch logs it, and HelpVisible stays as it was.
                        childtype.GetProperty("UserSized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(child, true, null);
                        childtype.GetProperty("Lines").SetValue(child, lines, null);
                        grid.HelpVisible = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "ResizeDescriptionArea failed.");
            }
        }

        /// <summary>Copies the stored tooltips of control TO newParent. This is useful when having a TableLayoutPanel in a TabPage and the remainder of the controls are contained in a Form which shall remove the TableLayoutPanel control and puts it into a TabPage of a TabControl owned by the Form.</summary>
        /// <param name="toolTip">The ToolTip component containing the tooltips.</param>
        /// <param name="parentControl">The parent control whose tooltips are set again.</param>
        public static void FixToolTips(ToolTip toolTip, Control parentControl)
        {
            if (toolTip == null || parentControl == null)
                return;

            // extract all tooltips first:
            var list = new List<(Control, string)>();
            // Tips are collected before RemoveAll because RemoveAll clears the texts that
            // GetToolTip reads. RemoveAll drops every association of this ToolTip, and only
            // controls under parentControl get theirs back. Pass the topmost control holding its
            // tips.
            ExtractToolTips(toolTip, parentControl, list);

            // remove all tool tips
            toolTip.RemoveAll();

            // store again under new location:
            foreach ((var control, var tooltip) in list)
            {
                toolTip.SetToolTip(control, tooltip);
            }
        }

        /// <summary>Recursively extracts all tool tips from a parent control and its child controls.</summary>
        /// <param name="toolTip">The ToolTip component containing the tooltips.</param>
        /// <param name="control">The parent control from which to start extracting tooltips.</param>
        /// <param name="list">The list to which the extracted tooltips will be added.</param>
        internal static void ExtractToolTips(ToolTip toolTip, Control control, List<(Control, string)> list)
        {
            // Extract tooltip from the current control
            var tip = toolTip?.GetToolTip(control);
            // A null toolTip yields no tips, but the walk still visits every child.
            if (!string.IsNullOrEmpty(tip))
            {
                list.Add((control, tip));
            }

            // Recursively check child controls
            foreach (Control c in control.Controls)
            {
                ExtractToolTips(toolTip, c, list);
            }
        }

    }
}
