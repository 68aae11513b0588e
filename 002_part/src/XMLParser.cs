using System;
using System.Xml;

/// <summary>
/// Turns XML text into XMLNode trees: each element's attributes are kept as "@name" and its child elements
/// in an XMLNodeList under their tag name, so paths such as "config>0>item>1>@id" resolve.
/// </summary>
public class XMLParser
{
    public virtual XMLNode Parse(string content)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(content);
        XMLNode root = new XMLNode();
        AddChild(root, doc.DocumentElement);
        return root;
    }

    private void AddChild(XMLNode parent, XmlElement element)
    {
        XMLNode node = new XMLNode();
        foreach (XmlAttribute attribute in element.Attributes)
            node["@" + attribute.Name] = attribute.Value;
        foreach (XmlNode child in element.ChildNodes)
            if (child is XmlElement)
                AddChild(node, (XmlElement)child);
        XMLNodeList list = parent[element.Name] as XMLNodeList;
        if (list == null)
            parent[element.Name] = list = new XMLNodeList();
        list.Add(node);
    }
}
