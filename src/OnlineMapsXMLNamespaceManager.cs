using System.Xml;

/// <summary>
/// Thin subclass that only forwards the name table to the base XmlNamespaceManager.
/// </summary>
public class OnlineMapsXMLNamespaceManager : XmlNamespaceManager
{
	/// <summary>
	/// Init XmlNamespaces Manager
	/// </summary>
	/// <param name="table">NameTable to use.</param>
	public OnlineMapsXMLNamespaceManager(XmlNameTable table) : base(table) { }
}
