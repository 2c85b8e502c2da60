/*
 * Base class for COLLADA transform elements. The constructor stores the optional sid attribute and
 * parses the element text into the data array. Subclasses read that array through the indexer and,
 * in GetMatrices, build a matrix, its inverse and the transposed 3x3 of the inverse.
 */
using QUARONEX.LibViewer.View3D.Effects;

using System;
using System.Globalization;
using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;
using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public abstract class ColladaTransformNode
	{
		protected double[]	data;
		public string sid;

		public abstract void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix);

		protected ColladaTransformNode(XmlNode node)
		{
			XmlAttribute attribute = node.Attributes ["sid"];
			if (attribute != null)
				this.sid = attribute.Value;
			this.data = String_To_Double(node.InnerText);
		}

		public static double[] String_To_Double(string double_array)
		{
			char [] break_items = new char[] {' ', '\t', '\r', '\n'};
			// Splits on spaces, tabs and line breaks, dropping empty entries, so empty text gives
			// a zero-length array.
			string [] split_double = double_array.Trim().Split(break_items, StringSplitOptions.RemoveEmptyEntries);
			double [] returning_double = new double [split_double.GetLongLength(0)];
			try
			{
				for (long count = 0; count < split_double.GetLongLength(0); count++)
					returning_double [count] = Convert.ToDouble(split_double [count], CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.ToString());
				Console.WriteLine();
				Console.WriteLine(double_array);
			}
			return (returning_double);
		}

		public double this [int i]
		{
			get { return this.data [i]; }
			set { this.data [i] = value; }
		}

		/// <summary>
		/// Counts every token, including entries left at 0 after a failed parse.
		/// </summary>
		public int Size
		{
			get { return this.data.Length; }
		}
	}
}
