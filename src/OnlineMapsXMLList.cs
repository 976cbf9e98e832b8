/*
 * Wraps an XmlNodeList so callers get OnlineMapsXML items and a count without checking for null. A
 * missing list counts as 0, and a null list or an out-of-range index yields a new empty
 * OnlineMapsXML. A foreach loop passes the wrapper to OnlineMapsXMLListEnum.
 */
using System;
using System.Collections;
using System.Xml;

public class OnlineMapsXMLList: IEnumerable
{
    private readonly XmlNodeList _list;

    public int count
    {
        get
        {
            if (_list == null) return 0;
            return _list.Count;
        }
    }

    public XmlNodeList list
    {
        get { return _list; }
    }

    public OnlineMapsXMLList(){}

    public OnlineMapsXMLList(XmlNodeList list)
    {
        _list = list;
    }

    public OnlineMapsXML this[int index]
    {
        get
        {
            if (_list == null || index < 0 || index >= _list.Count) return new OnlineMapsXML();
            return new OnlineMapsXML(_list[index] as XmlElement);
        }
    }

    public IEnumerator GetEnumerator()
    {
        return new OnlineMapsXMLListEnum(this);
    }
}
