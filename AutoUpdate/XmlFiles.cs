/*
 * Loads an XML file at construction and adds XPath helpers. GetNodeValue and GetNodeList read the
 * first match directly, so a missing node throws, while FindNode returns null.
 */
using System.Xml;

namespace AutoUpdate
{
  public class XmlFiles : XmlDocument
  {
    private string _xmlFileName;

    public string XmlFileName
    {
      get
      {
        return this._xmlFileName;
      }
      set
      {
        this._xmlFileName = value;
      }
    }

    public XmlFiles(string xmlFile)
    {
      this.XmlFileName = xmlFile;
      this.Load(xmlFile);
    }

    public XmlNode FindNode(string xPath)
    {
      return this.SelectSingleNode(xPath);
    }

    public string GetNodeValue(string xPath)
    {
      return this.SelectSingleNode(xPath).InnerText;
    }

    public XmlNodeList GetNodeList(string xPath)
    {
      return this.SelectSingleNode(xPath).ChildNodes;
    }
  }
}
