using System;
using System.IO;
using System.Xml;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
using Valdaza.Kernel.Core.Globalization;

namespace Valdaza.Kernel.Core.FileManager
{
  /// <summary>
  /// Description of FileMetaInfo.
  /// </summary>
  public sealed class FileMetaInfo {

    /// <summary>
    /// A new instance counts as unmodified, so saving it before any change writes nothing.
    /// </summary>
    public FileMetaInfo() {
      _properties = new UbiHashtable();
      _isModified = false;
    }
    /// <summary>
    /// Charge les meta informations depuis un fichier xml.
    /// Si le fichier n'existe pas, aucune action est effectué.
    /// </summary>
    /// <param name="fileName">le nom du fichier.</param>
    public void LoadFromFile( string fileName ) {
      // Any failure, including a wrong root or an incomplete property node, is logged and
      // swallowed. Properties may then be partly loaded, since _parse clears them first.
      try {
        _fileName = _getXmlFilePath(fileName);
        // Si le fichier n'existe pas aucune action n'est effectuée
        if ( new FileInfo(_fileName).Exists ) {
          _doc = UbiFile.LoadXmlDocument(_fileName);
          _root = _doc.DocumentElement;
          _parse();
          // Freshly loaded data counts as unmodified.
          _isModified = false;
        }
      } catch ( System.Exception ex ) {
         UbiLog.Exception(ex);
      }
    }
    /// <summary>
    ///  Enregistre les meta informations vers un fichier xml.
    /// </summary>
    /// <param name="fileName">le nom du fichier.</param>
    public void SaveToFile( string fileName ) {
      // When nothing changed since the last load or save, the previous _doc is written to the new
      // path. If there is none, nothing is written.
      _fileName = _getXmlFilePath(fileName);
      _createDomTree();
      if ( _doc != null ) {
        UbiFile.SaveXmlDocument(_fileName, _doc);
      }
    }
    /// <summary>
    /// Debug method.
    /// </summary>
    public void PrintToScreen() {
      _createDomTree();
      if ( _doc != null ) {
        System.Console.WriteLine(_doc.OuterXml);
      }
    }
    /// <summary>
    ///  Nettoye la liste des meta informations.
    /// </summary>
    public void Clear() {
      _properties.Clear();
      _isModified = true;
    }
    /// <summary>
    /// Affecte une propriétée.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="val"></param>
    public void SetProperties( string name, string val ) {
      // Null values are ignored, so only Clear removes properties.
      if ( val != null ) {
        _properties[name] = val;
        _isModified = true;
      }
    }
    /// <summary>
    /// Retourne une propriété.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetProperties( string name ) {
      return (string)_properties[name];
    }
    // Comparaison sur les meta informations.
    public override bool Equals( object obj ) {
      FileMetaInfo to = obj as FileMetaInfo;
      if ( to == null ) {
        return false;
      }

      // Only properties take part in equality; the file name and version are ignored.
      if ( to._properties.Count != _properties.Count ) {
        return false;
      }

      System.Collections.IEnumerator iter = _properties.Keys.GetEnumerator();

      while ( iter.MoveNext() ) {
        string key = (string)iter.Current;

        string val = (string)_properties[key];
        string toVal = (string)to._properties[key];

        if ( ( val != null ) && ( toVal != null ) ) {
          if ( !val.Equals(toVal) ) {
            return false;
          }
        } else if ( ( val != null ) || ( toVal != null ) ) {
          return false;
        }
      }
      return true;
    }

    // A redéfinir pour supprimer le warning à la compilation
    public override int GetHashCode() {
      int result = 0;
      System.Collections.IEnumerator iter = _properties.Keys.GetEnumerator();
      while ( iter.MoveNext() ) {
        string key = (string)iter.Current;
        string val = (string)_properties[key];
        result += val.GetHashCode();
      }
      return result;
    }

    /// <summary>
    /// Retourne le chemin de fichier FileMetaInfo à partir du chemin du fichier.
    /// </summary>
    /// <param name="fileName">le fichier.</param>
    /// <returns>le chemin du fichier xml corrspondant aux metas informations.</returns>
    private static string _getXmlFilePath( string fileName ) {
      if ( fileName == null ) {
        return null;
      }
      // removes extensions.
      int index = fileName.LastIndexOf(".");
      string xmlFilePath=fileName;
      if ( index >= 0 && index > fileName.LastIndexOfAny(new char[] { '\\', '/' }) ) {
        xmlFilePath = UbiString.SubString(fileName, 0, index);
      }
      // Ajout de l'exstension xml.
      xmlFilePath += ".xml";
      return xmlFilePath;
    }
    /// <summary>
    /// Recupère les meta informations sous forme xml.
    /// </summary>
    private void _parse() {
      XmlNamedNodeMap attribs = null;

      // The root must be named exactly "fileMetaInfo". The version attribute is optional and stays
      // "def" when absent.
      if ( !_root.Name.Equals("fileMetaInfo") ) {
        throw new UbiException(EngineLocalizedStringsBase.ERR_INVALID_METAINFO_ROOTNODE);
      }
      attribs = _root.Attributes;
      if ( attribs != null ) {
        XmlNode attrib = attribs.GetNamedItem("version");
        if ( attrib != null ) {
          _version = attrib.Value;
        }
      }

      //-------------------------------------
      // delete all the existing meta infos
      _properties.Clear();

      XmlNode node = _root.FirstChild;
      while ( node != null ) {
        // Other child nodes are skipped. A property without name or value aborts the load, and a
        // repeated name overwrites the earlier value.
        if ( node.Name.Equals("fileMetaProperty") ) {
          attribs = node.Attributes;
          if ( attribs != null ) {
            XmlNode name = attribs.GetNamedItem("name");
            XmlNode val = attribs.GetNamedItem("value");
            if ( ( name == null ) || ( val == null ) ) {
              throw new UbiException(EngineLocalizedStringsBase.ERR_INVALID_METAINFO_NODE + node.Value);
            }
            _properties[name.Value] = val.Value;
          }
        }
        node = node.NextSibling;
      }
    }
    /// <summary>
    /// Construit le doom xml à partir des meta informations.
    /// </summary>
    private void _createDomTree() {
      // Sauvegarde en cours.
      if ( !_isModified ) {
        return;
      }

      _doc = new XmlDocument();
      XmlElement root = _doc.CreateElement("fileMetaInfo");
      // Always written as version 1.0, whatever version was read.
      root.SetAttribute("version", "1.0");
      _doc.AppendChild(root);

      System.Collections.IEnumerator iter = _properties.Keys.GetEnumerator();
      while ( iter.MoveNext() ) {
        string key = (string)iter.Current;
        string val = (string)_properties[key];

        XmlElement newElt = _doc.CreateElement("fileMetaProperty");
        newElt.SetAttribute("name", key);
        newElt.SetAttribute("value", val);
        root.AppendChild(newElt);
      }
      _isModified = false;
    }
    private String _fileName;
    private readonly UbiHashtable _properties = null;
    private XmlDocument _doc = null;
    private XmlNode _root = null;
    private bool _isModified;
    private string _version = "def";

    public static void Main( String[] args ) {
      FileMetaInfo meta = new FileMetaInfo();
      meta.LoadFromFile("c:\\test.xml");
      meta.PrintToScreen();
      meta.SaveToFile("c:\\test2.xml");
    }
  }
}
