/*
 * Holds a name fixed at construction, exposed as ItemName.
 */
namespace QUARONEX.LibGo.Helpers;

public class NamedItem : INamedItem
{
    public NamedItem(string name)
    {
        ItemName = name;
    }

    public string ItemName { get; }
}
