/*
 * An ordered list of key controls that holds no duplicates. Adding a control also has the shortcut
 * manager set its keys, while removing one only takes it out of the list.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

public class KeyControlsList : OrderedUniqueLinkedList<IKeyControl>
{
    protected readonly KeyShortCutManager shortCutManager;

    public KeyControlsList(KeyShortCutManager shortCutManager)
    {
        this.shortCutManager = shortCutManager;
    }

    public void AddKeyControl(IKeyControl keyControl)
    {
        Add(keyControl);
        shortCutManager.SetKeys(keyControl);
    }

    public bool RemoveKeyControl(IKeyControl keyControl)
    {
        return Remove(keyControl);
    }
}
