/*
 * Collects the attributes of one meta tag in a hashtable keyed by attribute name, and merges
 * values that arrive more than once. A "name" or "http-equiv" attribute sets the tag's key, and
 * that key decides how a repeated attribute is merged. For "title", the old value is cut at its
 * first "-" and joined to the new one with " - ". For "description", the new value replaces the
 * old one. Otherwise the new value is placed before the old one, separated by a comma.
 */
using System.Collections;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.CoreElements {
  public class ValdazaMetaInformation {
    /// <summary>
    /// in this class we store the "keyword" which will be placed in the meta location
    /// </summary>
    public string _metaKey;
    public string _metaKeyAttr;
    public UbiHashtable _metaAttributes;
    public ValdazaMetaInformation() {
      _metaAttributes=new UbiHashtable();
    }
    /// <summary>
    /// Merges another instance entry by entry through the two-argument Add, so the same merge rules
    /// apply.
    /// </summary>
    public void Add(ValdazaMetaInformation metaInf) {
      IDictionaryEnumerator iter=metaInf.GetIterator();
      while(iter.MoveNext()) {
        string key=(string)iter.Key;
        string value=(string)iter.Value;
        Add(key, value);
      }
    }
    /// <summary>
    /// A null attribute name is treated as "content". For example, with the key "keywords", content
    /// "a" followed by "b" gives "b,a". With the key "title", the old content "Home-Site" followed
    /// by "About" gives "Home - About". Setting "name" or "http-equiv" always overwrites that
    /// attribute.
    /// </summary>
    public void Add(string metaKey, string metaVal) {
      if (metaKey==null) {
        metaKey="content";
      }
      if(metaKey.Equals("name")||metaKey.Equals("http-equiv")) {
        _metaKey=metaVal;
        _metaKeyAttr=metaKey;
      }
      string oldKey=(string)_metaAttributes[metaKey];
      if(_metaKey!=null&&_metaKey.Equals("title")&&oldKey!=null) {
        int index=oldKey.IndexOf("-");
        if(index>=0) {
          oldKey=oldKey.Substring(0, index);
        }
      }
      if(metaKey.Equals("name")||metaKey.Equals("http-equiv")) {
        oldKey=null;
      }
      if(_metaKey!=null&&_metaKey.Equals("description")) {
        oldKey=null;
      }
      if(oldKey==null) {
        _metaAttributes[metaKey]=metaVal;
      }else if(_metaKey!=null&&_metaKey.Equals("title")) {
        _metaAttributes[metaKey]=oldKey+" - "+metaVal;
      }else {
        _metaAttributes[metaKey]=metaVal+","+oldKey;
      }
    }
    public string Content { get {return(string)_metaAttributes["content"];} set { _metaAttributes["content"]=value; } }
    public string Get(string metaKey) {
      return(string)_metaAttributes[metaKey];
    }
    public void Clear(string metaKey) {
      _metaAttributes.Remove(metaKey);
    }
    public string MetaKey {get {return _metaKey;} set {_metaKey=value; } }
    public string MetaKeyAttr {get {return _metaKeyAttr;} set {_metaKeyAttr=value; } }
    /// <summary>
    /// When no key has been set, the first hashtable entry becomes the key attribute and its value
    /// becomes the key. An empty table throws.
    /// </summary>
    public void VerifyKey() {
      if(_metaKey!=null) {
        return;
      }
      IDictionaryEnumerator iter=_metaAttributes.GetEnumerator();
      if(iter.MoveNext()) {
        _metaKeyAttr=(string)iter.Key;
        _metaKey=(string)iter.Value;
        return;
      }
      throw new UbiException("can't verify ValdazaMetaInformation key");
    }
    public IDictionaryEnumerator GetIterator() {
      return _metaAttributes.GetEnumerator();
    }

  }
}
