/*
 * Declares attributes for properties and method parameters, all deriving from one abstract base so
 * they can be matched through a single type. They hold only data set by their constructors: an
 * optional extension and start folder that default to empty strings, a parameter name with a
 * multi-selection flag, or nothing at all, in which case carrying the attribute is the whole
 * signal. The layer-selecting kinds share a second abstract base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Scripting.Attributes
{
    /// <summary>
    /// Without AllowMultiple, each target can carry at most one instance of a given attribute type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    [SuppressMessage("Design", "CA1019:Define accessors for attribute arguments", Justification="OK.")]
    [SuppressMessage("Performance", "CA1813:Avoid unsealed attributes", Justification="OK.")]
    public abstract class ScriptParameterAttribute : Attribute
    {
        /// <summary>
        /// Protected, so only derived attributes can be constructed.
        /// </summary>
        protected ScriptParameterAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    [SuppressMessage("Design", "CA1019:Define accessors for attribute arguments", Justification="OK.")]
    public sealed class FolderBrowseAttribute : ScriptParameterAttribute
    {
        /// <summary>
        /// Empty rather than null when the parameterless constructor is used.
        /// </summary>
        public readonly string StartFolder = string.Empty;

        public FolderBrowseAttribute() : base() { }

        /// <summary>
        /// Stores the argument as given, so passing null replaces the empty default.
        /// </summary>
        public FolderBrowseAttribute(string startFolder) : base()
        {
            this.StartFolder = startFolder;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    [SuppressMessage("Design", "CA1019:Define accessors for attribute arguments", Justification="OK.")]
    public sealed class FileBrowseAttribute : ScriptParameterAttribute
    {
        public readonly string FileExtension = string.Empty;
        public readonly string StartFolder = string.Empty;

        public FileBrowseAttribute() : base() { }

        /// <summary>
        /// Sets only the extension, and StartFolder keeps its empty default.
        /// </summary>
        public FileBrowseAttribute(string fileExtension) : base()
        {
            this.FileExtension = fileExtension;
        }

        public FileBrowseAttribute(string fileExtension, string startFolder) : base()
        {
            this.FileExtension = fileExtension;
            this.StartFolder = startFolder;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    [SuppressMessage("Design", "CA1019:Define accessors for attribute arguments", Justification="OK.")]
    public sealed class FileSaveBrowseAttribute : ScriptParameterAttribute
    {
        public readonly string FileExtension = string.Empty;
        public readonly string StartFolder = string.Empty;

        /// <summary>
        /// Mirrors FileBrowseAttribute, with the same two optional strings, constructor overloads
        /// and defaults.
        /// </summary>
        public FileSaveBrowseAttribute() : base() { }

        public FileSaveBrowseAttribute(string fileExtension) : base()
        {
            this.FileExtension = fileExtension;
        }

        public FileSaveBrowseAttribute(string fileExtension, string startFolder) : base()
        {
            this.FileExtension = fileExtension;
            this.StartFolder = startFolder;
        }
    }

    /// <summary>
    /// Has no fields, so marking a property or parameter with it is the whole signal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class DragExtentAttribute : ScriptParameterAttribute
    {
        public DragExtentAttribute() : base() { }
    }

    /// <summary>
    /// Abstract middle type for the four layer-selecting attributes below, so they can be matched
    /// as one group by base type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public abstract class BaseLayerSelectAttribute : ScriptParameterAttribute
    {
        protected BaseLayerSelectAttribute() : base() { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AnyLayerSelectAttribute : BaseLayerSelectAttribute
    {
        public AnyLayerSelectAttribute() : base() { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class FeatureLayerSelectAttribute : BaseLayerSelectAttribute
    {
        public FeatureLayerSelectAttribute() : base() { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    [SuppressMessage("Design", "CA1019:Define accessors for attribute arguments", Justification="OK.")]
    public sealed class AttributeFieldAttribute : ScriptParameterAttribute
    {
        /// <summary>
        /// Required by the constructor and never defaulted.
        /// </summary>
        public readonly string LayerParameterName;
        /// <summary>
        /// False unless the optional second constructor argument is passed as true.
        /// </summary>
        public readonly bool MultiSelection;

        public AttributeFieldAttribute(string layerParameterName, bool multiSelection = false) : base()
        {
            this.LayerParameterName = layerParameterName;
            this.MultiSelection = multiSelection;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class RasterLayerSelectAttribute : BaseLayerSelectAttribute
    {
        public RasterLayerSelectAttribute() : base() { }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class GroupLayerSelectAttribute : BaseLayerSelectAttribute
    {
        public GroupLayerSelectAttribute() : base() { }
    }
}
