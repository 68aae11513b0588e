using System;
using System.Xml;

/// <summary>
/// Turns XML text into XMLNode trees: each element's attributes are kept as "@name", its text as "_text",
/// and its child elements in an XMLNodeList under their tag name, so paths such as "config>0>item>1>@id" resolve.
/// </summary>
public class XMLParser
{
    public virtual XMLNode Parse(string content)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(content);
        XMLNode root = new XMLNode();
        root["_text"] = string.Empty;
        AddChild(root, doc.DocumentElement);
        return root;
    }

    private void AddChild(XMLNode parent, XmlElement element)
    {
        XMLNode node = new XMLNode();
        node["_name"] = element.Name;
        foreach (XmlAttribute attribute in element.Attributes)
        {
            node["@" + attribute.Name] = attribute.Value;
        }
        string text = string.Empty;
        foreach (XmlNode child in element.ChildNodes)
        {
            if (child is XmlElement)
                AddChild(node, (XmlElement)child);
            else if (child is XmlText || child is XmlCDataSection)
                text += child.Value;
        }
        node["_text"] = text.Trim();
        XMLNodeList list = parent[element.Name] as XMLNodeList;
        if (list == null)
        {
            list = new XMLNodeList();
            parent[element.Name] = list;
        }
        list.Add(node);
    }
}
