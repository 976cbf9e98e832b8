/*
 * Enumerates an OnlineMapsXMLList by index: the position starts before the first item, MoveNext
 * advances it and checks it against count, and Current reads the list there.
 */
using System.Collections;

/// <summary>
/// Walks an OnlineMapsXMLList item by item.
/// </summary>
public class OnlineMapsXMLListEnum: IEnumerator
{
    private readonly OnlineMapsXMLList _list;
    /// <summary>
    /// -1 so the first MoveNext lands on index 0.
    /// </summary>
    private int _position = -1;

    public OnlineMapsXMLListEnum(OnlineMapsXMLList list)
    {
        _list = list;
    }

    public bool MoveNext()
    {
        _position++;
        return _position < _list.count;
    }

    public void Reset()
    {
        _position = -1;
    }

    public object Current
    {
        get { return _list[_position]; }
    }
}
