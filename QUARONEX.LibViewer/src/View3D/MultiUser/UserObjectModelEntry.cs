using System.Drawing;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    /// <summary>
    /// One selectable user model (a subfolder of the type's model folder), bound to the settings
    /// grid through its Image and Name properties.
    /// </summary>
    public sealed class UserObjectModelEntry
    {
        private readonly UserObjectType type;
        private Image image;

        public UserObjectModelEntry(UserObjectType type, string name)
        {
            this.type = type;
            Name = name;
        }

        public string Name { get; }

        public Image Image => image ??= UserObjectModel.GetModelImage(type, Name);
    }
}
