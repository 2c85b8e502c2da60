/*
 * Classifies tree nodes by layer kind for wrapped layer trees. In most classes, group nodes of the
 * matching hierarchy give Yes, nodes of the wanted layer kind give UseWrappedOwner and are the
 * only selectable ones, and any other node gives No. The classes differ in the kinds they accept:
 * data layers, feature layers, graphics element layers, group layers, data and graphics layers
 * together, or point feature layers.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

public class DataLayerClassifier : IWrappedNodeClassifier
{
	/// <summary>
	/// The tests run in order, so a node that is both a GroupLayer and a DataLayer gets Yes.
	/// </summary>
	public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
	{
		selectable = false;
		if (node is GroupLayer)
		{
			return UseWrappedNode.Yes;
		}
		if (node is DataLayer)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		return UseWrappedNode.No;
	}
}
public class FeatureLayerClassifier : IWrappedNodeClassifier
{
	public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
	{
		selectable = false;
		if (node is GroupLayer)
		{
			return UseWrappedNode.Yes;
		}
		if (node is FeatureLayer)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		return UseWrappedNode.No;
	}
}
public class GraphicsLayerClassifier : IWrappedNodeClassifier
{
	public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
	{
		selectable = false;
		if (node is GraphicsGroupLayer)
		{
			return UseWrappedNode.Yes;
		}
		if (node is GraphicsElementLayer)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		return UseWrappedNode.No;
	}
}
public class GroupLayerClassifier : IWrappedNodeClassifier
{
	public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
	{
		selectable = false;
		// Here group layers themselves are the selectable targets, so this classifier never
		// returns Yes.
		if (node is GroupLayer)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		return UseWrappedNode.No;
	}
}
public class LayerClassifier : IWrappedNodeClassifier
{
	/// <summary>
	/// Covers both hierarchies: both kinds of group give Yes, and data layers and graphics element
	/// layers are selectable.
	/// </summary>
	public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
	{
		selectable = false;
		if (node is GroupLayer)
		{
			return UseWrappedNode.Yes;
		}
		if (node is GraphicsGroupLayer)
		{
			return UseWrappedNode.Yes;
		}
		if (node is DataLayer)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		if (node is GraphicsElementLayer)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		return UseWrappedNode.No;
	}
}
public class PointFeatureLayerClassifier : IWrappedNodeClassifier
{
	public UseWrappedNode DetermineUseWrappedNode(INode node, out bool selectable)
	{
		selectable = false;
		if (node is GroupLayer)
		{
			return UseWrappedNode.Yes;
		}
		// Feature layers of any other shape type give No.
		if (node is FeatureLayer featureLayer && featureLayer.ShapeType == GeometryType.Point)
		{
			selectable = true;
			return UseWrappedNode.UseWrappedOwner;
		}
		return UseWrappedNode.No;
	}
}
