/*
 * Builds the response as an XmlDocument in memory and serializes it to the connector at the end.
 * Callers create detached nodes with the CreateNew methods and attach them with AppendChild or the
 * Insert methods. Pushing an element makes it the default parent for later attaches. Every Push
 * must be undone by Pop or RestoreContext before Flush or ToString, which throw while the node
 * stack is not empty. Flush writes straight to the output stream when it can, and otherwise sends
 * the string built by ToString.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using Valdaza.Kernel.Core.Connector;
using Valdera.Kernel.Core;
using Valdera.Kernel.Xml;
using Valdaza.Kernel.Tools.Error;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Http;
using Valdaza.Kernel.Tools.Config;
using Valdera.Kernel.Expressions;
using Valdaza.Kernel.Core.Core;

namespace Valdaza.Kernel.Core.Render
{
		public class XmlCanvas : Canvas
		{
				private readonly XmlDocument _xmlDoc;
				/// <summary>
				/// Stack of pushed nodes; its top is always mirrored in _currentNode, which is null
				/// when the stack is empty.
				/// </summary>
				private readonly UbiStack _stackNode;
				private XmlNode _currentNode;
				/// <summary>
				/// Number of pushes minus pops, kept in step with _stackNode.Count so
				/// RestoreContext can compare depths.
				/// </summary>
				private int _level;
				/// <summary>
				/// Holds depths saved by SaveContext, most recent on top.
				/// </summary>
				private readonly UbiStack _stackLevel;
				private readonly RenderingContext _ctx;

				public XmlCanvas(RenderingContext ctx)
				{
						_xmlDoc = new XmlDocument();

						_stackNode = new UbiStack();
						_stackLevel = new UbiStack();
						_ctx = ctx;
				}

				public virtual void Flush(ValdazaConnector connector)
				{
						// A non-empty stack means some Push had no matching Pop, so the document
						// could be incomplete.
						if (_stackNode.Count > 0)
						{
								throw ErrorHelper.GetValdazaError(null, RenderLocalizedStrings.ERR_STACK_NOT_EMPTY);
						}

						// When the connector needs a security switch, nothing is written at all.
						if ( ! connector.NeedSecuritySwitch)
						{
								// Streams directly only when the connector exposes a stream and
								// the device is not a navigator engine; otherwise the whole
								// document goes through a string.
								if (connector.HasStreamSupport && !_ctx.DeviceCapabilities.IsNavigatorEngine)
								{
										Stream outStream = connector.OutputStream;
										UbiXmlHtmlWriter w = null;
										Encoding encoding = System.Text.Encoding.UTF8;

										if (ValdazaEnvironment.FullIndentMode)
										{
												w = new UbiXmlHtmlFullIndentWriter(outStream, encoding);
										}
										else
										{
												w = new UbiXmlHtmlWriter(outStream, encoding);
										}

										switch (_ctx.IsAsync)
										{
												case RenderingContext.AsyncMode.None:
												{
														break;
												}

												case RenderingContext.AsyncMode.HtmlAsync:
												{
														// Only HTML async responses get the XML header
														// written.
														w.WriteXmlHeader = true;
														break;
												}

												case RenderingContext.AsyncMode.JSONAsync:
												{
														w.Formatting = System.Xml.Formatting.Indented;
														break;
												}
										}

										// Mail output is always indented; for other connectors the
										// global IndentEnabled setting decides.
										if (ValdazaEnvironment.IndentEnabled || connector is ValdazaMailConnector)
										{
												w.Formatting = Formatting.Indented;
										}
										else
										{
												w.Formatting = System.Xml.Formatting.None;
										}

										_xmlDoc.Save(w);
										// The stream is flushed right after saving so the
										// serialized document reaches the connector.
										outStream.Flush();
								}
								else
								{
										bool forceIndent = false;

										// Mail connectors get indented text on this path too,
										// matching the streaming path.
										if (connector is ValdazaMailConnector)
										{
												forceIndent = true;
										}

										connector.Write(this.ToString(forceIndent));
								}
						}
				}

				public override String ToString()
				{
						return this.ToString(false);
				}

				/// <summary>
				/// Serializes into a memory buffer with the same writer choice as Flush, then
				/// decodes the buffer as UTF-8. The decoding must match the writer's encoding or
				/// non-ASCII text would come out garbled.
				/// </summary>
				public string ToString(bool forceIndent)
				{
						if (_stackNode.Count > 0)
						{
								throw ErrorHelper.GetValdazaError(null, RenderLocalizedStrings.ERR_STACK_NOT_EMPTY);
						}

						//temporary memory writer
						MemoryStream buffer = new MemoryStream();

						UbiXmlHtmlWriter w;

						if (ValdazaEnvironment.FullIndentMode)
						{
								w = new UbiXmlHtmlFullIndentWriter(buffer, System.Text.Encoding.UTF8);
						}
						else
						{
								w = new UbiXmlHtmlWriter(buffer, System.Text.Encoding.UTF8);
						}

						if (ValdazaEnvironment.IndentEnabled || forceIndent)
						{
								w.Formatting = Formatting.Indented;
						}
						else
						{
								w.Formatting = System.Xml.Formatting.None;
						}

						_xmlDoc.Save(w);

						string result = UbiString.SubString(System.Text.Encoding.UTF8.GetString(buffer.ToArray()),1);
						return result;
				}


				/// <summary>
				/// The element is created detached and appears in the output only after AppendChild
				/// or an Insert method places it. An invalid name such as one containing a space is
				/// rethrown as a Valdaza error whose message includes the name.
				/// </summary>
				public XmlElement CreateNewElement(String elmName)
				{
						try
						{
								return _xmlDoc.CreateElement(elmName);
						}
						catch (Exception verror)
						{
								throw ErrorHelper.GetValdazaError(verror, UbiString.Format(RenderLocalizedStrings.ERR_CREATING_ELM, elmName));
						}
				}

				public XmlElement CreateNewElement(String elmName, String ns)
				{
						try
						{
								return _xmlDoc.CreateElement(elmName, ns);
						}
						catch (Exception verror)
						{
								throw ErrorHelper.GetValdazaError(verror, UbiString.Format(RenderLocalizedStrings.ERR_CREATING_ELM, elmName));
						}
				}

				public XmlText CreateNewText(String content)
				{
						// A null content becomes the literal text "null" instead of failing.
						if (content == null)
						{
								content = "null";
						}

						return _xmlDoc.CreateTextNode(content);
				}

				public XmlComment CreateNewComment(String content)
				{
						if (content == null)
						{
								content = "null";
						}

						// XML comments may not contain "--". Replace works left to right without
						// overlap, so "a--b" becomes "a__b" and "a---b" becomes "a__-b".
						content = content.Replace("--", "__");

						return _xmlDoc.CreateComment(content);
				}

				public void CreateDocumentType(String contentType)
				{
						// XmlDocument accepts a document type only before the root element, so
						// this call must come before the root is appended; SetDocType avoids the
						// ordering issue by prepending.
						_xmlDoc.AppendChild(_xmlDoc.CreateDocumentType(contentType,null,null,null));
				}

				public XmlCDataSection CreateNewTextUnparsed(String content)
				{
						if (content == null)
						{
								content = "null";
						}

						return _xmlDoc.CreateCDataSection(content);
				}

				/// <summary>
				/// Records the current depth. RestoreContext later pops back to it, and
				/// UndoSaveContext discards the record without popping. For example, at level 2,
				/// SaveContext followed by three Push calls gives level 5, and RestoreContext then
				/// pops three times back to 2.
				/// </summary>
				public void SaveContext()
				{
						this._stackLevel.Push(this._level);
				}

				public void UndoSaveContext()
				{
						this._stackLevel.Pop();
				}

				public void RestoreContext()
				{
						// The stack holds boxed ints pushed by SaveContext, hence the cast.
						int savedLevel = (int) this._stackLevel.Pop();

						while (this._level > savedLevel)
						{
								this.Pop();
						}
				}

				/// <summary>
				/// Makes the node the default parent for attach calls given a null parent; it does
				/// not attach the node to the document. With DebugXmlStack on, the node must be an
				/// XmlElement because the log casts it.
				/// </summary>
				public void Push(XmlNode node)
				{
						if (ValdazaEnvironment.DebugXmlStack)
						{
								UbiLog.Debug("   ");
								UbiLog.Debug("push a element: " + node.Name + "/" + ((XmlElement)node).GetAttribute(RenderStrings.ATTR_ID));

								if (_currentNode != null)
								{
										UbiLog.Debug("  " + _currentNode.Name);
								}
						}

						{
								_currentNode = node;
								_stackNode.Push(node);
						}

						this._level++;
				}

				/// <summary>
				/// Returns the new current node after popping, or null when the stack becomes
				/// empty, not the node that was removed.
				/// </summary>
				public XmlNode Pop()
				{
						XmlNode debugNode = null;

						if (ValdazaEnvironment.DebugXmlStack)
						{
								// The top is captured before popping so the debug log can name the
								// node being removed.
								debugNode = (XmlNode)_stackNode.Peek();
						}

						this._level--;

						_stackNode.Pop();

						{
								if (_stackNode.Count > 0)
								{
										_currentNode = (XmlNode)_stackNode.Peek();
								}
								else
								{
										_currentNode = null;
								}
						}

						if (ValdazaEnvironment.DebugXmlStack)
						{
								UbiLog.Debug("   ");
								UbiLog.Debug("pop a element: " + debugNode.Name + "/" + ((XmlElement)debugNode).GetAttribute("id"));

								if (_currentNode != null)
								{
										UbiLog.Debug("  " + _currentNode.Name);
								}
						}

						return _currentNode;
				}

				public XmlNode Peek()
				{
						return (XmlNode)_stackNode.Peek();
				}

				/// <summary>
				/// Picks the parent for an attach: the explicit node first, then the current pushed
				/// node, then the document itself, so nodes attached with nothing pushed become
				/// top-level document children.
				/// </summary>
				private XmlNode _resolveParentNode(XmlNode refNode)
				{
						if (refNode != null)
						{
								return refNode;
						}
						else if (_currentNode != null)
						{
								return _currentNode;
						}
						else
						{
								return _xmlDoc;
						}
				}

				public void InsertBeforeChild(XmlNode node, XmlNode insertReference, XmlNode parentNode)
				{
						try
						{
								parentNode = _resolveParentNode(parentNode);

								if (parentNode == null)
								{
										throw new UbiException("can't be call with parentNode == null");
								}

								// With no reference, the node goes before the first child, making
								// it first. On an empty parent FirstChild is null, and
								// InsertBefore with a null reference appends, so the node becomes
								// the only child.
								if (insertReference == null)
								{
										insertReference = parentNode.FirstChild;
								}

								parentNode.InsertBefore(node, insertReference);
						}
						catch (Exception verror)
						{
								throw ErrorHelper.GetValdazaError(verror, UbiString.Format(RenderLocalizedStrings.ERR_INVALID_STACK,_xmlDoc.ChildNodes.Item(_xmlDoc.ChildNodes.Count - 1).Name, node.Name));
						}
				}

				public void InsertAfterChild(XmlNode node, XmlNode insertReference, XmlNode refNode)
				{
						try
						{
								XmlNode parentNode = _resolveParentNode(refNode);

								if (parentNode == null)
								{
										throw new UbiException("can't be call with parentNode == null");
								}

								// With no reference, the node goes after the first child, making
								// it second. On an empty parent InsertAfter with a null reference
								// inserts at the start, so the node becomes the only child.
								if (insertReference == null)
								{
										insertReference = parentNode.FirstChild;
								}

								parentNode.InsertAfter(node, insertReference);
						}
						catch (Exception verror)
						{
								throw ErrorHelper.GetValdazaError(verror, UbiString.Format(RenderLocalizedStrings.ERR_INVALID_STACK,_xmlDoc.ChildNodes.Item(_xmlDoc.ChildNodes.Count - 1).Name,node.Name));
						}
				}

				/// <summary>
				/// Appends the node as the last child of the resolved parent; any failure is
				/// rethrown with the stack-error message.
				/// </summary>
				public void AppendChild(XmlNode node, XmlNode parentNode)
				{
						try
						{
								parentNode = _resolveParentNode(parentNode);

								if (parentNode == null)
								{
										throw new UbiException("can't be call with parentNode == null");
								}

								parentNode.AppendChild(node);
						}
						catch (Exception verror)
						{
								throw ErrorHelper.GetValdazaError(verror, UbiString.Format(RenderLocalizedStrings.ERR_INVALID_STACK, _xmlDoc.ChildNodes.Item(_xmlDoc.ChildNodes.Count - 1).Name, node.Name));
						}
				}

				public void SetDocType(RenderingContext ctx, string contentType)
				{
						// The comparison is exact and case-sensitive, so any other value, such as
						// "TEXT/HTML", gets the WML document type.
						if (contentType.Equals("text/html"))
						{
								XmlDocumentType dt = _xmlDoc.CreateDocumentType("html", "-//W3C//DTD HTML 4.01//EN http://www.w3.org/TR/html4/strict.dtd", null, null);

								_xmlDoc.PrependChild(dt);
						}
						else
						{
								string serverName = UbiServlet.WebServerName;

								// Everything from the first slash on is cut from the server name,
								// so "host:8080/app" becomes "host:8080" before the DTD address is
								// built.
								int posSlash = serverName.IndexOf("/");

								if (posSlash >= 0)
								{
										serverName = serverName.Substring(0, posSlash);
								}

								// The DTD address joins the http scheme, the server name, the path
								// registered for "_global" and the WML DTD file name.
								string dtdName = "http://" + serverName + ctx.FileManager.GetRegisterUrlPath("_global") + "/wml/wml11.dtd";

								XmlDocumentType dt = _xmlDoc.CreateDocumentType("wml", "-//PHONE.COM//DTD WML 1.1//EN", dtdName, null);

								// Prepending keeps the document type ahead of any root element
								// already appended.
								_xmlDoc.PrependChild(dt);
						}
				}

				#region unused methods for stringbuilder

				// StringCanvas methods (unused for XmlCanvas)
				public void Replace(Canvas canvas)
				{
				}

				/// <summary>
				/// Returns this same instance, not an independent copy.
				/// </summary>
				public Canvas Copy()
				{
						return this;
				}

				public void Empty()
				{
				}

				/// <summary>
				/// Empty virtual hooks that subclasses can override around rendering.
				/// </summary>
				public virtual void EndRendering(RenderingContext ctx)
				{
				}

				public virtual void BeginRendering(RenderingContext ctx)
				{
				}

				/// <summary>
				/// Text cannot be written directly to this canvas and always throws; use
				/// CreateNewText and AppendChild instead.
				/// </summary>
				public void Write(String s)
				{
						throw new UbiException("nyi");
				}

				#endregion
		}
}
