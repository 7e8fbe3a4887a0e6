using System;
using System.IO;
using System.Text;
using System.Web;
using System.Collections.Specialized;

using Valdera.Kernel.Core;
using Valdera.Kernel.IO;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Http;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Web.Mail;

using Valdaza.Kernel.Core.Server;
using Valdaza.Kernel.Core.Resource;
using Valdaza.Kernel.Core.ResourceManager;
using Valdaza.Kernel.Core.FileManager;
using Valdaza.Kernel.Core.State;
using Valdaza.Kernel.Tools.Config;

namespace Valdaza.Kernel.Core.Connector
{
///<summary>
///this class represents a connector which renders the output into an e-mail
///</summary>
	///<label language="en_US">This class represents a connector which renders the output into an e-mail.</label>
	///<label language="fr_FR">Cette classe represente une connection qui produit un e-mail.</label>
  public class ValdazaMailConnector : ValdazaConnector
  {
    private string _siteName;
    private UbiMailMessage _mail;
	private StringBuilder _bodyBuffer;
	private string _contentType;

    /// <summary>
    /// Builds the message from the session's site. Recipients and sender are fixed here; Cc, Bcc
    /// and subject are set later through the setters.
    /// </summary>
    public ValdazaMailConnector(string mailFrom, string mailTo, ValdazaSession session)
    {
		ValdazaSite site = session.Site;
		_siteName = site.SiteName;
		_mail = new UbiMailMessage();
		_mail.From = mailFrom;
		_mail.To = mailTo;
		_bodyBuffer = new StringBuilder(5000);
		_contentType = "text/html; charset=UTF-8";
		SessionId = session.Key;
		
		// Only the part of the session key before the first underscore is kept as the session id.
		// For example, "ab12_3" becomes "ab12". A key with no underscore is kept whole.
		int pos = SessionId.IndexOf("_");
			
		if (pos >= 0)
		{
			SessionId = UbiString.SubString(SessionId, 0, pos);
		}
    }
	

	
	///<summary>
	///Gets the CC
	///</summary> 
	///<label language="en_US">This property is used to obtain the CC.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le CC.</label>
	public string Cc { get; private set; }


  	///<summary>
  	///Sets the CC
  	///</summary> 
  	///<label language="en_US">This method sets the CC.</label>
  	///<label language="fr_FR">Cette méthode permet de définir CC.</label>
  	///<param name="val" language="en_US" default="CC value">The CC value</param>
  	///<param name="val" language="fr_FR" default="valeur de CC">La valeur du CC.</param>
  	public void SetCc(string val)
  	{
  		// The property keeps the value for reading back. The mail message only receives it through
  		// this assignment.
  		Cc = val;
 		_mail.Cc = Cc;
  	}
	
	///<summary>
	///Gets the Icc
	///</summary> 
	///<label language="en_US">This property is used to obtain the Icc.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le Icc.</label>
	public string Icc { get; private set; }


  	///<summary>
  	///Sets the Icc
  	///</summary> 
  	///<label language="en_US">This method sets the Icc.</label>
  	///<label language="fr_FR">Cette méthode permet de définir Icc.</label>
  	///<param name="val" language="en_US" default="Icc value">The Icc value</param>
  	///<param name="val" language="fr_FR" default="valeur de Icc">La valeur du Icc.</param>
  	public void SetIcc(string val)
  	{
  		// Icc is the name this class uses for blind copies, so it is forwarded to the message's
  		// Bcc.
  		Icc = val;
 		_mail.Bcc = Icc;
  	}
	
	///<summary>
	///Gets the Subject
	///</summary> 
	///<label language="en_US">This property is used to obtain the Subject.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le Subject.</label>
	public string Subject { get; private set; }


  	///<summary>
  	///Sets the Subject
  	///</summary> 
  	///<label language="en_US">This method sets the Subject.</label>
  	///<label language="fr_FR">Cette méthode permet de définir Subject.</label>
  	///<param name="val" language="en_US" default="Subject value">The Subject value</param>
  	///<param name="val" language="fr_FR" default="valeur de Subject">La valeur du Subject.</param>
  	public void SetSubject(string val)
  	{
  		Subject = val;
 		_mail.Subject = Subject;
  	}
	
	///<summary>
	///Gets the SiteName
	///</summary> 
	///<label language="en_US">This property is used to obtain the SiteName.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le SiteName.</label>
    public override string SiteName 
	{ 
	  get 
	  {
		return  _siteName ;
	  } 
	  set 
	  {
		 _siteName = value; 
	  }
	}

	///<summary>
	///Gets the SessionId
	///</summary> 
	///<label language="en_US">This property is used to obtain the SessionId.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le SessionId.</label>
    public string SessionId { get; }
    
	///<summary>
	///Gets the SessionKey
	///</summary> 
	///<label language="en_US">This property is used to obtain the SessionKey.</label>
	///<label language="fr_FR">Cette propriété permet d'obtenir le SessionKey.</label>
    public override string SessionKey { get { return SessionId; } }

    /// <summary>
    /// This connector has no HTTP request behind it. Request, cookie and session accessors below
    /// therefore return null, empty or the given default, and setters do nothing.
    /// </summary>
    public override UbiHttpSession.Context GetContext(string key)
    {
      return null;
    }
    
    public override string StringArg(string arg, string defValue)
    {
      return defValue;
    }

    public override NameValueCollection QueryStringValues 
    { 
      get 
      {
        return null;
      }
      set 
      {
      }
    }

    public override NameValueCollection FormValues 
    { 
      get 
      {
        return null;
      }
      set 
      {
      }
    }
    
    /// <summary>
    /// In sub-render mode each write becomes a separate PDF attachment, so one sub-document
    /// produces one attachment per call. Otherwise the text is appended to the HTML body, which is
    /// sent on Flush.
    /// </summary>
    public override void Write(string st)
    {
      if (SubRenderMode == true)
      {
        // The string is turned into bytes with the platform default encoding, not UTF-8.
        using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(st)))
        {
          UbiMailAttachment at = new UbiMailAttachment(stream, "test.pdf", "application/pdf");
          at.ContentDisposition.DispositionType = "attachment";
          _mail.AddAttachment(at);
        }
      }
      else
      {
		  _bodyBuffer.Append(st);
      }
    }
    
    /// <summary>
    /// Outside sub-render mode, byte output is not added to the body or to the message.
    /// </summary>
    public override void Write(byte[] data)
    {
      if (SubRenderMode == true)
      {
        using (MemoryStream stream = new MemoryStream(data))
        {
          UbiMailAttachment at = new UbiMailAttachment(stream, "test.pdf", "application/pdf");
          at.ContentDisposition.DispositionType = "attachment";
          _mail.AddAttachment(at);
        }
      }
    }
    


    public override void Close()
    {
    }

    ///<summary>
  	///Download file
  	///</summary> 
  	///<label language="en_US">This is to downloablea file.</label>
  	///<label language="fr_FR">Est permet de downloader un fichier.</label>
  	///<param name="fileName" language="en_US" default="File Name">The file name</param>
  	///<param name="fileName" language="fr_FR" default="Nom de fichier">le nom du fichier.</param>
  	///<param name="encoding" language="en_US" default="encoding">The encoding</param>
  	///<param name="encoding" language="fr_FR" default="encoding">Le encoding.</param>
    public override void Download(string fileName, Encoding encoding)
    {
    }

   	///<summary>
  	///Flushes the buffered output and sends it as an e-mail
  	///</summary> 
  	///<label language="en_US">This method is used to flush.</label>
  	///<label language="fr_FR">Est permet de flusher.</label>
    public override void Flush()
    {
      // Setting _mail to null after sending makes Flush send at most once. Later calls do nothing.
      if (_mail != null)
      {
        string txt = _bodyBuffer.ToString();
        // Newlines are normalised to CRLF, the line ending used by mail transport, before the text
        // becomes the body.
        txt = UbiString.ConvertNewlines(txt, "\r\n");
        _mail.HtmlEncoding = true;
        _mail.BodyEncoding = Encoding.UTF8;
        _mail.Body = txt;
        // The message is built only here, so the recipients, subject and body must all be set
        // before the first Flush.
        UbiMailSender.SendS(_mail, true);

        _mail = null;
      }
    }

    
    public override HttpCookie GetCookie(string name, bool isWritable)
    {
      return null;
    }
  

    public override string StringArg(string arg)
    {
      return null;
    }


    public override void AbandonSession()
    {
    }
    
    public override void Redirect(string st)
    {
    }

    public override string ReadCookie(string cookieName,
                                      string name, string defVal)
    {
      return defVal;
    }

    public override void WriteCookie(string cookieName,
                                     string key, string value)
    {
    }


    
    public override bool IsRedirected
    {
      get { return false; }
    }

    public override string RequestUrl
    {
      get { return ""; }
    }


    
    public override UbiTimestamp Expires
    {
      set { }
    } 

    public override string ContentType
    {
      get { return _contentType; }
      set { _contentType = value; }
    }

    public override void SetResponseHeader(string headerName, string headerValue)
    {
    }


    public override string DefaultPath
    {
      get { return ""; }
    }
    
    public override void Download(string fileName)
    {
    }

    public override bool HasJSSupport
    {
      get { return false; }
      set { return; }
    }

    public override bool HasCssFileSupport
    {
      get { return false; }
      set { return; }
    }
    /// <summary>
    /// Local files whose extension maps to a mail content type are embedded as inline parts. The
    /// caller receives a "cid:" entry to reference in the HTML, so images travel inside the message
    /// instead of as links.
    /// </summary>
    public override FileEntry FilterFileEntry(FileEntry fe)
    {
      // The extension is taken after the last dot. A path with no dot has no extension and is
      // returned unchanged.
      int pos = fe.LocalPath.LastIndexOf(".");
      string ext = null;
      string formatType = null;

      if (pos >= 0)
      {
        ext = UbiString.SubString(fe.LocalPath, pos + 1);
      }

      if (ext != null)
      {
        formatType = UbiMailHelper.GetMailType(ext);
      }


      // During sub-rendering, files are left as they are and are not embedded in the outer
      // message.
      if ((formatType != null) && (SubRenderMode == false))
      {
        string contentId = UbiMailHelper.GenerateContentId();
        UbiMailAttachment at = new UbiMailAttachment(fe.LocalPath);
        at.ContentId = contentId;
        at.ContentDisposition.DispositionType = "inline";
        at.Name = fe.FileName;
        _mail.AddVisual(at);
        // The returned entry replaces the file reference in the output with the content id of the
        // attached part.
        fe = new CidEntry("cid:" + contentId);
      }
      return fe;
    }

    public override Stream OutputStream 
    { 
      get { return null; }
    }

    public override bool HasStreamSupport
    {
      get { return false; }
    }

    public override void RegisterRenderingResult(object result)
    {
    }

    public override string AcceptLanguage
    {
      get 
      {
        // With no request headers, the language comes from the current thread's locale.
        return UbiCurrentThread.Locale.CompatibilityName;
      }
    }

    public override void ToggleSecureMode()
    {
      // no support
    }

    public override bool IsOutputEditable
    {
      get 
      {
        return false;
      }
      set
      {
      }
    }

    public override void BeginRendering()
    {
    }

    public override void EndRendering()
    {
    }

    public override bool IsSecure()
    {
      return false;
    }


    ///<summary>
    ///Gets the or Sets the LocalPath
    ///</summary> 
    ///<label language="en_US">This property is used to obtain the LocalPath.</label>
    ///<label language="fr_FR">Cette propriété permet d'obtenir le LocalPath.</label>
    public string LocalPath { get; set; }


    public override object GetSessionVar(string key)
    {
      return "";
    }

    public override bool NeedSecuritySwitch
    {
      get 
      { 
        return false;
      }
    }
  }
}
