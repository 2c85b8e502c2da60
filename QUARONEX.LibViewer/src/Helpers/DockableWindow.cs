using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Xml;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// A dock panel window known by its persist string, so a saved window layout and the window's
	/// own settings can be restored. Each derived class that is to be restored defines a public
	/// static ImportFromXml(ExportImportSettings, XmlNode, ImportErrorLogger).
	/// </summary>
	public class DockableWindow : DockContent
	{
		private readonly string persistString;
		private int dockStateChangesSuspended;

		public DockableWindow(string persistString)
		{
			this.persistString = persistString;
			DockStateChanged += (s, e) =>
			{
				if (dockStateChangesSuspended == 0)
					processDockStateChange();
			};
		}

		public string PersistString => persistString;

		protected override string GetPersistString() => persistString;

		/// <summary>
		/// Stops <see cref="processDockStateChange"/> until <see cref="ResumeDockStateChanges"/>,
		/// e.g. while a window layout is loaded.
		/// </summary>
		public void SuspendDockStateChanges() => dockStateChangesSuspended++;

		/// <summary>
		/// Ends one <see cref="SuspendDockStateChanges"/>; the last one processes the current state.
		/// </summary>
		public void ResumeDockStateChanges()
		{
			if (dockStateChangesSuspended > 0 && --dockStateChangesSuspended == 0)
				processDockStateChange();
		}

		/// <summary>
		/// Called when the dock state changed.
		/// </summary>
		protected virtual void processDockStateChange()
		{ }

		/// <summary>
		/// Shows the window in the dock panel (placed by <see cref="showDockedForm"/> when it was not
		/// there yet) and activates it. Without a dock panel it is shown as a window over the
		/// parent form.
		/// </summary>
		public void Show(DockPanel dockPanel, Form parentForm) => show(dockPanel, parentForm);

		protected virtual void show(DockPanel dockPanel, Form parentForm)
		{
			if (dockPanel == null)
			{
				if (!Visible)
					Show(parentForm);
				Activate();
				return;
			}
			if (DockPanel != dockPanel || DockState == DockState.Unknown)
				showDockedForm(dockPanel);
			ActivateEx();
		}

		/// <summary>
		/// Places the window in the dock panel the first time it is shown there.
		/// </summary>
		protected virtual void showDockedForm(DockPanel dockPanel)
		{
			Show(dockPanel);
		}

		/// <summary>
		/// Activates the window: a hidden window is shown again and a minimized float window is
		/// restored first.
		/// </summary>
		public void ActivateEx()
		{
			if (DockPanel != null && IsHidden)
				Show();
			if (FloatPane?.FloatWindow is FloatWindow fw && fw.WindowState == FormWindowState.Minimized)
				fw.WindowState = FormWindowState.Normal;
			Activate();
		}

		#region Im/Export

		/// <summary>
		/// The window's layout state (splitter positions, column widths ...), or null if it has none.
		/// </summary>
		public virtual XmlNode ExportLayoutStateToXml(ExportImportSettings exportSettings, XmlDocument xmlDocument)
		{
			return null;
		}

		public virtual void ImportLayoutStateFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{ }

		/// <summary>
		/// Writes what the derived class's ImportFromXml needs to recreate the window.
		/// </summary>
		public virtual void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
		{
			XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "PersistString", persistString);
		}

		public static void ExportWindowsToXml(ExportImportSettings exportSettings, XmlNode xmlNode, IEnumerable<DockableWindow> windows)
		{
			foreach (var window in windows)
			{
				var type = window.GetType();
				XmlNode windowNode = XmlHelper.createNode(xmlNode.OwnerDocument, xmlNode, "DockableWindow");
				XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, windowNode, "Type", type.FullName + ", " + type.Assembly.GetName().Name);
				window.ExportToXml(exportSettings, windowNode);
			}
		}

		/// <summary>
		/// Recreates the windows through their classes' ImportFromXml, by persist string. Windows
		/// whose class or import fails are logged and left out.
		/// </summary>
		public static Dictionary<string, DockableWindow> ImportWindowsFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			var windows = new Dictionary<string, DockableWindow>();
			foreach (XmlNode windowNode in xmlNode.ChildNodes.OfType<XmlElement>())
			{
				try
				{
					string typeName = null;
					if (!XmlHelper.importAttribute(importSettings, windowNode, "Type", ref typeName, errorLogger))
						continue;
					var type = Type.GetType(typeName, false);
					var import = type?.GetMethod("ImportFromXml", BindingFlags.Public | BindingFlags.Static,
						[typeof(ExportImportSettings), typeof(XmlNode), typeof(ImportErrorLogger)]);
					if (import == null)
					{
						errorLogger.LogError("Cannot restore dockable window " + typeName);
						continue;
					}
					if (import.Invoke(null, [importSettings, windowNode, errorLogger]) is DockableWindow window)
						windows[window.PersistString] = window;
				}
				catch (Exception ex)
				{
					errorLogger.LogException(ex);
				}
			}
			return windows;
		}

		#endregion Im/Export
	}
}
