using System.Xml;

/// <summary>
/// Wraps one XmlElement, or nothing when built without one.
/// </summary>
public class OnlineMapsXML
{
    private readonly XmlElement _element;

    public XmlElement element
    {
        get { return _element; }
    }

    public OnlineMapsXML(){}

    public OnlineMapsXML(XmlElement element)
    {
        _element = element;
    }
}
