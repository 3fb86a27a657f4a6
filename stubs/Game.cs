// Stand-in for the game's Container and ZNetView: only what the plugin calls.
using System.Collections.Generic;

public class ZNetView
{
    public const long ThisClient = 1;
    public bool Valid = true;
    public long Owner;

    public bool IsValid() { return Valid; }
    public bool IsOwner() { return Owner == ThisClient; }
    public void ClaimOwnership() { Owner = ThisClient; }
}

public class Container
{
    private ZNetView m_nview;
    public List<string> Saved = new List<string>();

    public Container(ZNetView nview) { m_nview = nview; }

    // Items put into a chest that another player owns are lost.
    public void AddItem(string item)
    {
        if (m_nview.IsOwner())
        {
            Saved.Add(item);
        }
    }
}
