/*
 * Builds and holds a named set of color ramps and lets Windows Forms pick among them.
 * ColorRampManager fills a dictionary when it is constructed: seven ramps made in code, then each
 * PNG it can load from a folder. Lookups by an unknown name fall back to "gray". ColorRampEntry
 * pairs a ramp with its name and a preview bitmap, and builds a reversed copy on first request.
 * ColorRampComboBoxManager draws those previews in an owner-drawn combo box, and
 * ColorRampStringConverter offers the names of the shared Default manager as a fixed choice list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using System.IO;

namespace QUARONEX.LibViewer.Helpers
{
	public sealed class ColorRampEntry : ColorRamp
	{
		public ColorRampEntry(string _name, ColorRamp ramp)
			:base(ramp.Data)
		{
			this.Name = _name;
			this.Bitmap = ramp.toBitmap();
		}

		public ColorRampEntry(string _name, Bitmap _bitmap)
			: base(_bitmap.getBitmapData())
		{
			this.Name = _name;
			this.Bitmap = _bitmap;
		}

		/// <summary>
		/// Used only by Inverted; the entry passed in becomes this copy's own inverted entry, so
		/// inverting twice returns the first object.
		/// </summary>
		ColorRampEntry(string _name, byte[] data, ColorRampEntry inverted)
			:base(data)
		{
			this.Name = _name;
			this.Bitmap = this.toBitmap();
			this.inverted = inverted;
		}

		public string Name { get; private set; }
		public Bitmap Bitmap { get; private set; }

		private ColorRampEntry inverted;

		/// <summary>
		/// Built lazily on first access and then cached. Data is read as four-byte entries whose
		/// order is reversed while the bytes within each entry stay in place. With 256 entries,
		/// entry 0 moves to slot 255 and entry 255 to slot 0. There is no lock, so two threads
		/// arriving together could each build a copy.
		/// </summary>
		public ColorRampEntry Inverted
		{
			get
			{
				if (inverted == null)
				{
					byte[] data = new byte[Data.Length];
					int count = Data.Length / 4;
					for (int i = 0; i < count; ++i)
					{
						int newI = count - 1 - i;
						data[4 * newI] = Data [4 * i];
						data[4 * newI + 1] = Data[4 * i + 1];
						data[4 * newI + 2] = Data[4 * i + 2];
						data[4 * newI + 3] = Data[4 * i + 3];
					}
					// Passing this lets the copy return the original from its own Inverted.
					inverted = new ColorRampEntry("Inv_" + Name, data, this);
				}
				return inverted;
			}
		}

		/// <summary>
		/// Only the preview bitmap is disposed here, beyond what the base class releases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				this.Bitmap.Dispose();
			}
		}
	}

    public class ColorRampManager
    {
		private static readonly object lockObject = new object();
		/// <summary>
		/// Volatile works with the lock below for double-checked creation. The first access builds
		/// the one shared manager from a "Color Ramps" folder under the program folder, and later
		/// reads skip the lock.
		/// </summary>
		private static volatile ColorRampManager _default;

		public static ColorRampManager Default
		{
			get
			{
				if (_default == null)
				{
					lock (lockObject)
					{
						if (_default == null)
						{
							_default = new ColorRampManager(MiscHelpers.ProgramFolder + "\\Color Ramps");
						}
					}
				}
				return _default;
			}
		}

		public readonly string colorRampFolder;
		/// <summary>
		/// Names map to entries. Dictionary.Add throws on a repeated name, which AddFromFolder's
		/// inner catch turns into skipping that file.
		/// </summary>
		private readonly Dictionary<string, ColorRampEntry> colorRamps = new Dictionary<string, ColorRampEntry>();

		public ColorRampManager(string colorRampFolder)
		{
			this.colorRampFolder = colorRampFolder;
			this.loadColorRamps();
		}

		public List<ColorRampEntry> GetColorRampEntries()
		{
			return new List<ColorRampEntry>(this.colorRamps.Values);
		}

		public List<string> GetColorRampNames()
		{
			return new List<string>(this.colorRamps.Keys);
		}

		/// <summary>
		/// Returns the name unchanged if it is present, otherwise "gray", which loadColorRamps
		/// always adds first.
		/// </summary>
		public string CheckColorRampName(string colorRampName)
		{
			if (!colorRamps.ContainsKey(colorRampName)) return "gray";
			return colorRampName;
		}

		public int ColorRampCount => colorRamps.Count;

		/// <summary>
		/// An unknown name falls back to the "gray" entry; a null name throws ArgumentNullException
		/// from TryGetValue.
		/// </summary>
		public ColorRampEntry getColorRamp(string colorRampName)
		{
			if(!colorRamps.TryGetValue(colorRampName, out ColorRampEntry r)) r = colorRamps["gray"];
			return r;
		}

		public ColorRampEntry getColorRamp(string colorRampName, bool invert)
		{
			var colorRampEntry = this.getColorRamp(colorRampName);
			if (invert) return colorRampEntry.Inverted;
			return colorRampEntry;
		}

		/// <summary>
		/// Built-in ramps are added before the folder is read, so a PNG whose name matches a
		/// built-in one (for example "gray.png") fails Add and is skipped.
		/// </summary>
		private void loadColorRamps()
		{
			this.AddGrayColorRamp();
			this.AddGrayInvertedColorRamp();
			this.AddGYRColorRamp();
			this.AddRYGColorRamp();
			this.AddTransparentWhiteColorRamp();
			this.AddWhiteTransparentColorRamp();
			this.AddTransparentWhiteGrayColorRamp();
			this.AddFromFolder(this.colorRampFolder);
		}

		/// <summary>
		/// A missing folder adds nothing. Each file is loaded in its own try, so one bad PNG is
		/// skipped without stopping the rest. Errors from the folder scan are swallowed as well.
		/// </summary>
		public void AddFromFolder(string colorRampFolder)
		{
			try
			{
				if (Directory.Exists(colorRampFolder))
				{
					var files = Directory.GetFiles(colorRampFolder, "*.png", SearchOption.TopDirectoryOnly);
					foreach (var name in files)
					{
						try
						{
							var cbmp = name.LoadBitmapFromFileWithoutLock();
							if (cbmp.Width > 0)
							{
								var cName = Path.GetFileNameWithoutExtension(name);
								// Drops a two-character prefix and underscore: "01_heat" becomes
								// "heat". "ab_" is only three characters long, so it keeps its
								// name.
								if (cName.Length > 3 && cName[2] == '_') cName = cName.Substring(3);
								this.colorRamps.Add(cName, new ColorRampEntry(cName, cbmp));
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void AddGrayColorRamp()
		{
			// 16 * 4 * 16 is 1024 bytes: 256 entries of four bytes. Entry i repeats i in its first
			// three bytes and 255 in the fourth, so i = 128 gives 128, 128, 128, 255.
			var data = new byte[16 * 4 * 16];
			for (int i = 0; i < 256; ++i)
			{
				var v = (byte)i;
				data[4 * i] = v;
				data[4 * i + 1] = v;
				data[4 * i + 2] = v;
				data[4 * i + 3] = 255;
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("gray", new ColorRampEntry("gray", ramp));
		}

		private void AddGrayInvertedColorRamp()
		{
			var data = new byte[16 * 4 * 16];
			for (int i = 0; i < 256; ++i)
			{
				// Same layout as the gray ramp, counting down: i = 0 gives 255 and i = 255 gives
				// 0.
				var v = (byte)(255 - i);
				data[4 * i] = v;
				data[4 * i + 1] = v;
				data[4 * i + 2] = v;
				data[4 * i + 3] = 255;
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("gray-inverted", new ColorRampEntry("gray-inverted", ramp));
		}

		private void AddGYRColorRamp()
		{
			// Three four-byte stops in cdata. getColor samples that small ramp at i / 255.0, from
			// 0.0 to 1.0, one channel at a time, to fill the 256 entries.
			var cdata = new byte[12];
			cdata[0] = 0;
			cdata[1] = 255;
			cdata[2] = 0;
			cdata[3] = 255;
			cdata[4] = 0;
			cdata[5] = 255;
			cdata[6] = 255;
			cdata[7] = 255;
			cdata[8] = 0;
			cdata[9] = 0;
			cdata[10] = 255;
			cdata[11] = 255;
			var cramp = new ColorRamp(cdata);
			var data = new byte[16*4*16];
			for (int i = 0; i < 256; ++i)
			{
				data[4 * i] = (byte)cramp.getColor(i / 255.0, 0);
				data[4 * i + 1] = (byte)cramp.getColor(i / 255.0, 1);
				data[4 * i + 2] = (byte)cramp.getColor(i / 255.0, 2);
				data[4 * i + 3] = 255;
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("green-yellow-red", new ColorRampEntry("green-yellow-red", ramp));
		}

		private void AddRYGColorRamp()
		{
			var cdata = new byte[12];
			cdata[0] = 0;
			cdata[1] = 0;
			cdata[2] = 255;
			cdata[3] = 255;
			cdata[4] = 0;
			cdata[5] = 255;
			cdata[6] = 255;
			cdata[7] = 255;
			cdata[8] = 0;
			cdata[9] = 255;
			cdata[10] = 0;
			cdata[11] = 255;
			var cramp = new ColorRamp(cdata);
			var data = new byte[16 * 4 * 16];
			for (int i = 0; i < 256; ++i)
			{
				data[4 * i] = (byte)cramp.getColor(i / 255.0, 0);
				data[4 * i + 1] = (byte)cramp.getColor(i / 255.0, 1);
				data[4 * i + 2] = (byte)cramp.getColor(i / 255.0, 2);
				data[4 * i + 3] = 255;
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("red-yellow-green", new ColorRampEntry("red-yellow-green", ramp));
		}

		private void AddTransparentWhiteColorRamp()
		{
			// Two stops that differ only in the fourth byte, 0 then 255. The first three bytes
			// stay at 255, and only the fourth is sampled from the stops.
			var cdata = new byte[8];
			cdata[0] = 255;
			cdata[1] = 255;
			cdata[2] = 255;
			cdata[3] = 0;
			cdata[4] = 255;
			cdata[5] = 255;
			cdata[6] = 255;
			cdata[7] = 255;
			var cramp = new ColorRamp(cdata);
			var data = new byte[16 * 4 * 16];
			for (int i = 0; i < 256; ++i)
			{
				data[4 * i] = 255;
				data[4 * i + 1] = 255;
				data[4 * i + 2] = 255;
				data[4 * i + 3] = (byte)cramp.getColor(i / 255.0, 3);
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("transparent-white", new ColorRampEntry("transparent-white", ramp));
		}

		private void AddWhiteTransparentColorRamp()
		{
			// The reverse of the ramp above: the fourth byte runs from 255 down to 0.
			var cdata = new byte[8];
			cdata[0] = 255;
			cdata[1] = 255;
			cdata[2] = 255;
			cdata[3] = 255;
			cdata[4] = 255;
			cdata[5] = 255;
			cdata[6] = 255;
			cdata[7] = 0;
			var cramp = new ColorRamp(cdata);
			var data = new byte[16 * 4 * 16];
			for (int i = 0; i < 256; ++i)
			{
				data[4 * i] = 255;
				data[4 * i + 1] = 255;
				data[4 * i + 2] = 255;
				data[4 * i + 3] = (byte)cramp.getColor(i / 255.0, 3);
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("white-transparent", new ColorRampEntry("white-transparent", ramp));
		}

		private void AddTransparentWhiteGrayColorRamp()
		{
			// Three stops whose fourth byte starts at 0 and whose last stop is 128 grey, so every
			// one of the four bytes is sampled.
			var cdata = new byte[12];
			cdata[0] = 255;
			cdata[1] = 255;
			cdata[2] = 255;
			cdata[3] = 0;
			cdata[4] = 255;
			cdata[5] = 255;
			cdata[6] = 255;
			cdata[7] = 255;
			cdata[8] = 128;
			cdata[9] = 128;
			cdata[10] = 128;
			cdata[11] = 255;
			var cramp = new ColorRamp(cdata);
			var data = new byte[16 * 4 * 16];
			for (int i = 0; i < 256; ++i)
			{
				data[4 * i] = (byte)cramp.getColor(i / 255.0, 0);
				data[4 * i + 1] = (byte)cramp.getColor(i / 255.0, 1);
				data[4 * i + 2] = (byte)cramp.getColor(i / 255.0, 2);
				data[4 * i + 3] = (byte)cramp.getColor(i / 255.0, 3);
			}
			var ramp = new ColorRamp(data);
			this.colorRamps.Add("transparent-white-gray", new ColorRampEntry("transparent-white-gray", ramp));
		}
	}

	public sealed class ColorRampComboBoxManager : IDisposable
	{
		private readonly List<ColorRampEntry> colorRampEntries;
		private readonly ComboBox comboBox;

		public ColorRampComboBoxManager(List<ColorRampEntry> _colorRampEntries, ComboBox _comboBox)
		{
			colorRampEntries = _colorRampEntries;
			comboBox = _comboBox;
			// OwnerDrawFixed makes the combo box raise DrawItem, which draws each entry's bitmap.
			// The handler is attached before DataSource is set, so it is already in place for the
			// first item drawn.
			comboBox.DrawMode = DrawMode.OwnerDrawFixed;
			comboBox.DrawItem += new DrawItemEventHandler(comboBox_DrawItem);
			comboBox.DataSource = _colorRampEntries;
			// Clears the selection that setting DataSource would otherwise make, so no ramp is
			// selected at first.
			comboBox.SelectedItem = null;
		}

		private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			// Index is -1 when there is no item to draw. Then only the background and focus
			// rectangle are drawn.
			if (e.Index >= 0)
			{
				// Indexes the stored list directly, which works because that same list is the
				// DataSource.
				var colorRampEntry = colorRampEntries[e.Index];

				RectangleF sourceRectangle = new RectangleF(-0.5f, -0.5f, colorRampEntry.Bitmap.Width, colorRampEntry.Bitmap.Height);
				// The destination is inset by one pixel on each side. Both rectangles are shifted
				// by half a pixel so bitmap pixels line up with the item bounds when the image is
				// scaled.
				RectangleF destinationRectangle = new RectangleF(1 + e.Bounds.X - 0.5f, 1 + e.Bounds.Y - 0.5f, e.Bounds.Width - 2, e.Bounds.Height - 2);

				// Saving and restoring keeps the preview drawing mode from carrying over to later
				// drawing on this Graphics.
				GraphicsState state = e.Graphics.Save();

				Symbology.SetPreviewMode(e.Graphics);

				e.Graphics.DrawImage(colorRampEntry.Bitmap, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);

				e.Graphics.Restore(state);
			}
			e.DrawFocusRectangle();
		}

		public void Dispose()
		{
			// A new delegate for the same instance method removes the handler attached in the
			// constructor. DataSource and DrawMode are left as they are.
			comboBox.DrawItem -= new DrawItemEventHandler(comboBox_DrawItem);
		}
	}

	public class ColorRampStringConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// True limits the property to the listed names, so free text that is not a ramp name
			// is not offered as a choice.
			return true;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Reads the shared Default manager, so the first use here loads the ramps from the
			// program folder.
			return new StandardValuesCollection(ColorRampManager.Default.GetColorRampNames());
		}
	}
}
