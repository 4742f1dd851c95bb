using System;
using System.Configuration;
using System.Xml;

namespace Dratanor.Configuration
{
  /// <summary>
  /// Receives the XML of a configuration element.
  /// </summary>
  public delegate void LoadXMLHandler(string xml);

  /// <summary>
  /// Loads configuration documents named in the application's config.
  /// </summary>
  public sealed class ConfigurationLoader
  {
    private ConfigurationLoader()
    {
    }

    /// <summary>
    /// Reads the file that the app setting <paramref name="sectionName"/> names (relative to the
    /// application folder) and hands the first <paramref name="elementName"/> element to the handler.
    /// Without the setting or the element the handler is not called.
    /// </summary>
    public static void loadConfiguration(string sectionName, string containerName, string elementName, LoadXMLHandler handler)
    {
      string fileName = ConfigurationManager.AppSettings[sectionName];
      if (fileName == null || fileName == "")
      {
        return;
      }

      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));

      XmlNodeList nodes = doc.GetElementsByTagName(elementName);
      if (nodes.Count > 0)
      {
        handler(nodes[0].OuterXml);
      }
    }
  }
}
