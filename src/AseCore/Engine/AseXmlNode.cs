using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security;
using System.Text;
using System.Net;

using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Core;
using Microsoft.Win32;


namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// Represents an XmlNode or XmlAttribute.
	/// </summary>
	[ActionAttr(null, "XmlNodeClass_this_DescriptionKey", ActionCategory.Xml)]
	public class AseXmlNode: AseType
	{
		/// <summary>
		/// Represents an AseXmlNode with a null XmlNode.
		/// </summary>
		public AseXmlNode()
		{
		}

		#region Public functions

		/// <summary>
		/// Constructor with another AseXmlNode
		/// </summary>
		public AseXmlNode(AseXmlNode aseXmlNode)
		{
			if(aseXmlNode == null)
			{
				throw new ArgumentNullException("aseXmlNode", "aseXmlNode cannot be null");
			}

			// The new wrapper shares the same XmlNode, so edits through either wrapper affect
			// both.
			_node = aseXmlNode._node;
		}

		/// <summary>
		/// Constructor with an XmlNode
		/// </summary>
		public AseXmlNode(XmlNode xmlNode)
		{
			if(xmlNode == null)
			{
				throw new ArgumentNullException("xmlNode", "xmlNode cannot be null");
			}

			_node = xmlNode;
		}

		#endregion Public functions

		#region Implicit conversion operator

		/// <summary>
		/// Operator to implicitly convert an AseXmlNode to a XmlNode.
		/// </summary>
		/// <param name="xmlNode">AseXmlNode to convert.</param>
		/// <returns>XmlNode or null if xmlNode is null.</returns>
		[ActionAttr(true)]
		public static implicit operator XmlNode(AseXmlNode xmlNode)
		{
			if(xmlNode == null)
			{
				return null;
			}
			return xmlNode._node;
		}

		#endregion Implicit operator

		#region ToString and Clone

		/// <summary>
		/// ToString overload returns the outer xml of the node
		/// </summary>
		/// <returns></returns>
		[ActionAttr(true)]
		public override string ToString()
		{
			if(_node == null)
			{
				return null;
			}

			return _node.OuterXml;
		}

		/// <summary>
		/// Creates a deep clone of the object.
		/// </summary>
		/// <returns>Returns an empty AseXmlNode if there is no node to clone</returns>
		[ActionAttr(true)]
		public override AseType Clone()
		{
			if(_node == null)
			{
				return new AseXmlNode();
			}

			// Clone copies the subtree, but the copy keeps the same owner document and has no
			// parent.
			return new AseXmlNode(_node.Clone());
		}

		#endregion ToString

		#region Load and Save

		/// <summary>
		/// Load this XmlNode from an xml string.
		/// </summary>
		/// <param name="node">XPathNavigator representing the current xml node.</param>
		/// <param name="valStr">Value string to load from.</param>
		/// <returns>True if Load has succeeded. False if not.</returns>
		[ActionAttr(true)]
		public override bool Load(XPathNavigator node, string valStr)
		{
			// Load passes a null context, so parse errors are reported without a script context. A
			// failed parse leaves the wrapper holding null.
			_node = CreateNode(null, valStr); // This can return a null value, but that is OK.
			return (_node != null);
		}

		/// <summary>
		/// Saves the XmlNode as Xml text.
		/// </summary>
		/// <param name="writer">Xml writer to write to</param>
		/// <param name="valStr">Value string that will be written</param>
		/// <param name="className">For XmlNode variables, the class name is an
		/// empty string, except for classes of this type it is "xml" all
		/// lower case.</param>
		/// <returns>True if write has succeeded, false if not.</returns>
		[ActionAttr(true)]
		public override bool Save(XmlWriter writer, out string valStr, ref string className)
		{
			// A wrapper that holds null saves nothing and reports failure, which mirrors Load
			// rejecting empty input.
			valStr = ToString(); // This will have a value of null if the _node is null. That is OK.
			return (valStr != null);
		}

		#endregion Load and Save

		#region Actions

		#region General

        [ActionAttr("NewXmlNode1_DescriptionKey")]
		public static AseXmlNode NewXmlNode(AseContext context, [ActionParam("NewXmlNode_param_nodeName")] string nodeName)
		{
			return NewXmlNode(context, nodeName, null, null);
		}

        [ActionAttr("NewXmlNode2_DescriptionKey")]
		public static AseXmlNode NewXmlNode(AseContext context, [ActionParam("NewXmlNode_param_nodeName")] string nodeName,
		                            [ActionParam("NewXmlNode_param_attrList")] AseListVar attrList)
		{
			return NewXmlNode(context, nodeName, attrList, null);
		}

        [ActionAttr("NewXmlNode3_DescriptionKey")]
		public static AseXmlNode NewXmlNode(AseContext context, [ActionParam("NewXmlNode_param_nodeName")] string nodeName,
		                            [ActionParam("NewXmlNode_param_attrList")] AseListVar attrList,
		                            [ActionParam("NewXmlNode_param_nodeValue")] string nodeValue)
		{
			if (!IsNameValid(nodeName))
			{
				EngineFuncs.DbPrint(context, String.Format("Error: invalid node name '{0}'", nodeName));
				return null;
			}

			//create the document
			XmlDocument doc = new XmlDocument();

			//create the node
			XmlElement node = doc.CreateElement(nodeName);

			//if they specified a value, add it
			if (!string.IsNullOrEmpty(nodeValue))
			{
				//set the node's inner text, this will create a text node child
				node.InnerText = nodeValue;
			}

			//now create our AseXmlNode from the node
			AseXmlNode aseNode = new AseXmlNode(node);

			//now add attributes if necessary
			if (attrList != null)
			{
				aseNode.XmlSetAttributes(context, attrList);
			}

			//return the node
			return aseNode;
		}

        [ActionAttr("XmlNodeFromString_DescriptionKey")]
		public static AseXmlNode XmlNodeFromString(AseContext context,
			[ActionParam("XmlNodeFromString_param_xmlString")] string xmlString)
		{
			XmlNode node = CreateNode(context, xmlString);

			if (node == null)
			{
				return null;
			}

			return new AseXmlNode(node);
		}

		[ActionAttr("XmlEscapeText_DescriptionKey")]
		public static string XmlEscapeText([ActionParam("XmlEscapeText_param_textToEscape")] string textToEscape)
		{
			return EscapeText(textToEscape);
		}

		#endregion

		#region Xml Data

		[ActionAttr("XmlGetName_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public string XmlGetName(AseContext context)
		{
			// Every element action begins with this check. Wrappers that hold null or a
			// non-element node print an error and return an empty result.
			if (!ValidateIsElement(context))
			{
				return null;
			}

			return _node.Name;
		}

		[ActionAttr("XmlGetParent_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlGetParent(AseContext context)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			//get the parent node
			XmlNode node = _node.ParentNode;

			//return a wrapped version of the node
			if (node != null)
			{
				return new AseXmlNode(node);
			}

			return null;
		}

		[ActionAttr("XmlGetChildren_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseListVar XmlGetChildren(AseContext context)
		{
			// An empty list is returned, not null, when the wrapper is invalid, so scripts can
			// always count the result.
			AseListVar aseList = new AseListVar();

			if (!ValidateIsElement(context))
			{
				return aseList;
			}

			//get the child nodes, but only return element types
			int indx = 0;
			for (int i = 0; i < _node.ChildNodes.Count; i++)
			{
				if (_node.ChildNodes[i].NodeType == XmlNodeType.Element)
				{
					// The script list is 1-based, and indx counts only elements, so comments and
					// text between them leave no gaps.
					aseList.SetElement(indx + 1, new AseXmlNode(_node.ChildNodes[i]));
					indx++;
				}
			}

			return aseList;
		}

		[ActionAttr(ActionFlags.LH, "XmlAddChild1_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlAddChild(AseContext context, [ActionParam("XmlAddChild_param_nodeName")] string nodeName)
		{
			return XmlAddChild(context, nodeName, null, null);
		}

		[ActionAttr(ActionFlags.LH, "XmlAddChild2_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlAddChild(AseContext context, [ActionParam("XmlAddChild_param_nodeName")] string nodeName,
		                              [ActionParam("XmlAddChild_param_attrList")] AseListVar attrList)
		{
			return XmlAddChild(context, nodeName, attrList, null);
		}

		[ActionAttr(ActionFlags.LH, "XmlAddChild3_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlAddChild(AseContext context, [ActionParam("XmlAddChild_param_nodeName")] string nodeName,
		                              [ActionParam("XmlAddChild_param_attrList")] AseListVar attrList,
		                              [ActionParam("XmlAddChild_param_nodeValue")] string nodeValue)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			if (!IsNameValid(nodeName))
			{
				EngineFuncs.DbPrint(context, string.Format("Error: invalid node name '{0}'", nodeName));
				return null;
			}

			//create the specified node
			XmlElement node = _node.OwnerDocument.CreateElement(nodeName);

			//if they specified a value, add it
			if (!string.IsNullOrEmpty(nodeValue))
			{
				//set the node's inner text, this will create a text node child
				node.InnerText = nodeValue;
			}

			//now create our AseXmlNode from the node
			AseXmlNode aseNode = new AseXmlNode(node);

			//now add attributes if necessary
			if (attrList != null)
			{
				aseNode.XmlSetAttributes(context, attrList);
			}

			//now append the node to our xml element
			_node.AppendChild(aseNode);

			//return the node
			return aseNode;
		}

		[ActionAttr(ActionFlags.LH, "XmlAddChild_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlAddChildNode(AseContext context, [ActionParam("XmlAddChild_param_childNode")] AseXmlNode childNode)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			//get the node the caller passed in
			XmlNode newNode = GetInsertNode(context, childNode);

			if (newNode != null)
			{
				_node.AppendChild(newNode);
				return new AseXmlNode(newNode);
			}

			return null;
		}

		[ActionAttr("XmlDeleteChild_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlDeleteChild(AseContext context, [ActionParam("XmlDeleteChild_param_nodeName")] string nodeName)
		{
			if (!ValidateIsElement(context))
			{
				return;
			}

			//now enumerate the child nodes looking for an element with an equivalent name
			for (int i = 0; i < _node.ChildNodes.Count; i++)
			{
				if (_node.ChildNodes[i].NodeType == XmlNodeType.Element &&
					string.Equals(nodeName, _node.ChildNodes[i].Name, StringComparison.OrdinalIgnoreCase))
				{
					_node.RemoveChild(_node.ChildNodes[i]);
					break;
				}
			}
		}

		[ActionAttr("XmlGetAttribute_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public string XmlGetAttribute(AseContext context,
		                              [ActionParam("XmlGetAttribute_param_attributeName")] string attributeName)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			XmlAttribute attribute = GetAttribute(context, attributeName);
			if (attribute != null)
			{
				return attribute.Value;
			}

			return null;
		}

		[ActionAttr("XmlGetAttributes_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseTableVar XmlGetAttributes(AseContext context)
		{
			// The two columns are added before validation, so even a failed call returns a table
			// with the expected layout.
			AseTableVar aseTable = new AseTableVar();
			aseTable.AddColumn("name");
			aseTable.AddColumn("value");

			if (!ValidateIsElement(context))
			{
				return aseTable;
			}

			//now enumerate all the attributes, adding the name and values to the table
			for (int i = 0; i < _node.Attributes.Count; i++)
			{
				//add the row
				string[] colValues = new string[2];
				colValues[0] = _node.Attributes[i].Name;
				colValues[1] = _node.Attributes[i].Value;
				aseTable.AddRow(null/*rownames*/, colValues);
			}

			//return the table
			return aseTable;
		}

		[ActionAttr("XmlSetAttribute_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlSetAttribute(AseContext context, [ActionParam("XmlSetAttribute_param_attributeName")] string attributeName,
		                            [ActionParam("XmlSetAttribute_param_attributeValue")] string attributeValue)
		{
			if (!ValidateIsElement(context))
			{
				return;
			}

			if (string.IsNullOrEmpty(attributeName))
			{
				EngineFuncs.DbPrint(context, string.Format("XmlSetAttribute() Error: attributeName is null or empty string"));
				return;
			}

			try
			{
				// A case-insensitive match updates the existing attribute and keeps its original
				// spelling.
				XmlAttribute attribute = GetAttribute(context, attributeName);

				//if the value is null then delete it
				if (attributeValue == null)
				{
					if (attribute != null)
					{
						_node.Attributes.Remove(attribute);
					}
				}
				//otherwise set or create it
				else
				{
					if (attribute == null)
					{
						// The name is only validated when a new attribute is created. An existing
						// attribute found by case-insensitive lookup is updated without this
						// check.
						if (!IsNameValid(attributeName))
						{
							EngineFuncs.DbPrint(context, string.Format("Error: invalid attribute name '{0}'", attributeName));
							return;
						}

						attribute = _node.OwnerDocument.CreateAttribute(attributeName);
						attribute.Value = attributeValue;
						_node.Attributes.Append(attribute);
					}
					else
					{
						attribute.Value = attributeValue;
					}
				}
			}
			catch (Exception ex)
			{
				EngineFuncs.DbPrint(context, string.Format("XmlSetAttribute() Error: attributeName='{0}', attributeValue='{1}' : Reason: {2}",
				                                           attributeName, attributeValue, ex.Message));
			}
		}

		[ActionAttr("XmlSetAttributes_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlSetAttributes(AseContext context, [ActionParam("XmlSetAttributes_param_attrList")] AseListVar attrList)
		{
			if (!ValidateIsElement(context) || attrList == null)
			{
				return;
			}

			//set all values given in the attribute list
			string[] colValues = new string[2];

			//now iterate the list getting each value
			int j = 0;
			// The list holds name/value pairs flattened in order: { name1, value1, name2, value2
			// }. j alternates 0,1,0,1 so every second item completes a pair; with an odd count the
			// last name has no value and is skipped. For example, 5 items set two attributes and
			// ignore the fifth.
			for (int i = 1; i <= attrList.Count; i++)
			{
				object currentListElement = attrList.GetElement(i);
				// Items are converted with ToString, so a null item becomes a null value, which
				// XmlSetAttribute treats as a request to delete that attribute.
				colValues[j] = (currentListElement == null ? null : currentListElement.ToString());
				if (j == 1)
				{
					//we have a row, so set it, otherwise skip it
					XmlSetAttribute(context, colValues[0], colValues[1]);
				}

				j = (j == 0 ? 1 : 0);
			}
		}

		[ActionAttr("XmlDeleteAttribute_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlDeleteAttribute(AseContext context,
			[ActionParam("XmlDeleteAttribute_param_attributeName")] string attributeName)
		{
			if (!ValidateIsElement(context))
			{
				return;
			}

			if (string.IsNullOrEmpty(attributeName))
			{
				EngineFuncs.DbPrint(context, string.Format("XmlSetAttribute() Error: attributeName is null or empty string"));
				return;
			}

			//find the attribute
			XmlAttribute attribute = GetAttribute(context, attributeName);
			if (attribute != null)
			{
				_node.Attributes.Remove(attribute);
			}
		}

		[ActionAttr("XmlGetValue_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public string XmlGetValue(AseContext context)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			return GetNodeValue(_node);
		}

		[ActionAttr("XmlGetValue1_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public string XmlGetValue(AseContext context, [ActionParam("XmlGetValue_param_xPathQuery")] string xPathQuery)
		{
			return XmlGetValue(context, xPathQuery, null);
		}

		[ActionAttr("XmlGetValue2_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public string XmlGetValue(AseContext context,
			[ActionParam("XmlGetValue_param_xPathQueryTemplate")] string xPathQueryTemplate,
			[ActionParam("XmlGetValue_param_queryParams")] params object[] queryParams)
		{
			XPathNavigator node = SelectSingleNode(context, xPathQueryTemplate, queryParams);
			if (node == null)
			{
				return null;
			}

			//now get the value from the underlyingObject
			return GetNodeValue(node.UnderlyingObject as XmlNode);
		}

		[ActionAttr("XmlSetValue1_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlSetValue(AseContext context, [ActionParam("XmlSetValue_param_newValue")] string newValue)
		{
			if (!ValidateIsElement(context))
			{
				return;
			}

			SetNodeValue(_node, newValue);
		}

		[ActionAttr("XmlSetValue2_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlSetValue(AseContext context, [ActionParam("XmlSetValue_param_newValue")] string newValue,
		                        [ActionParam("XmlSetValue_param_xPathQuery")] string xPathQuery)
		{
			XmlSetValue(context, newValue, xPathQuery, null);
		}

		[ActionAttr("XmlSetValue3_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlSetValue(AseContext context, [ActionParam("XmlSetValue_param_newValue")] string newValue,
		                        [ActionParam("XmlSetValue_param_xPathQueryTemplate")] string xPathQueryTemplate,
		                        [ActionParam("XmlSetValue_param_queryParams")] params object[] queryParams)
		{
			XPathNavigator node = SelectSingleNode(context, xPathQueryTemplate, queryParams);
			if (node == null)
			{
				return;
			}

			//now set the value on the underlyingObject
			SetNodeValue(node.UnderlyingObject as XmlNode, newValue);
		}

		[ActionAttr("XmlGetNode1_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlGetNode(AseContext context, [ActionParam("XmlGetNode_param_xPathQuery")] string xPathQuery)
		{
			return XmlGetNode(context, xPathQuery, null);
		}

		[ActionAttr("XmlGetNode2_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlGetNode(AseContext context, [ActionParam("XmlGetNode_param_xPathQueryTemplate")] string xPathQueryTemplate,
		                             [ActionParam("XmlGetNode_param_queryParams")] params object[] queryParams)
		{
			XPathNavigator navigator = SelectSingleNode(context, xPathQueryTemplate, queryParams);
			if (navigator == null)
			{
				return null;
			}

			XmlNode node = navigator.UnderlyingObject as XmlNode;
			// Queries that resolve to attributes or text return null here, so only elements are
			// ever wrapped.
			if (node == null || node.NodeType != XmlNodeType.Element)
			{
				return null;
			}

			return new AseXmlNode(node);
		}

		[ActionAttr("XmlGetNodes1_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseListVar XmlGetNodes(AseContext context, [ActionParam("XmlGetNodes_param_xPathQuery")] string xPathQuery)
		{
			return XmlGetNodes(context, xPathQuery, null);
		}

		[ActionAttr("XmlGetNodes2_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseListVar XmlGetNodes(AseContext context,
		                              [ActionParam("XmlGetNodes_param_xPathQueryTemplate")] string xPathQueryTemplate,
		                              [ActionParam("XmlGetNodes_param_queryParams")] params object[] queryParams)
		{
			XPathNodeIterator nodeIterator = SelectMultipleNodes(context, xPathQueryTemplate, queryParams);
			AseListVar aseList = new AseListVar();

			//now enumerate all the nodes, and wrap them with AseXmlNode values
			if (nodeIterator != null)
			{
				int indx = 0;
				while (nodeIterator.MoveNext())
				{
					XmlNode node = nodeIterator.Current.UnderlyingObject as XmlNode;
					// Matches that are not elements are skipped, so the list numbering stays
					// contiguous from 1.
					if (node != null && node.NodeType == XmlNodeType.Element)
					{
						aseList.SetElement(indx + 1, new AseXmlNode(node));
						indx++;
					}
				}
			}

			return aseList;
		}

		[ActionAttr(ActionFlags.LH, "XmlInsert_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public AseXmlNode XmlInsert(AseContext context, [ActionParam("XmlInsert_param_nodeToInsert")] AseXmlNode nodeToInsert,
		                            [ActionParam(ActionParamType.Enum, "XmlInsert_param_insertMethod")] XmlNodeInsertMethod insertMethod)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			if (nodeToInsert == null || nodeToInsert._node == null || nodeToInsert._node.NodeType != XmlNodeType.Element)
			{
				EngineFuncs.DbPrint(context, string.Format("XmlInsert() Error: nodeToInsert node is null or is not an element"));
				return null;
			}

			//get the node the caller passed in
			XmlNode newNode = GetInsertNode(context, nodeToInsert);
			if (newNode == null)
			{
				return null;
			}

			switch (insertMethod)
			{
				case XmlNodeInsertMethod.AppendChild:
				_node.AppendChild(newNode);
				break;

				case XmlNodeInsertMethod.PrependChild:
				_node.PrependChild(newNode);
				break;

				case XmlNodeInsertMethod.InsertAfter:
					// A sibling cannot be added next to the document element, because a document
					// allows only one root element.
					if (_node.ParentNode == null || _node.OwnerDocument.DocumentElement == _node)
					{
						EngineFuncs.DbPrint(context, string.Format("XmlInsert() Error: '{0}' is invalid (node is the root node or node has no parent)", insertMethod));
						return null;
					}
					_node.ParentNode.InsertAfter(newNode, _node);
					break;

				case XmlNodeInsertMethod.InsertBefore:
					if (_node.ParentNode == null || _node.OwnerDocument.DocumentElement == _node)
					{
						EngineFuncs.DbPrint(context, string.Format("XmlInsert() Error: '{0}' is invalid (node is the root node or node has no parent)", insertMethod));
						return null;
					}
					_node.ParentNode.InsertBefore(newNode, _node);
					break;

				case XmlNodeInsertMethod.ReplaceNode:
					// When the node is a document root or is detached, there is no parent that can
					// hold the replacement. Only this wrapper is repointed, and the old node's
					// document is left unchanged.
					if (_node.ParentNode == null || _node.ParentNode.NodeType == XmlNodeType.Document)
					{
						_node = newNode;
					}
					else
					{
						_node.ParentNode.ReplaceChild(newNode, _node);
					}
					break;

				default:
					EngineFuncs.DbPrint(context, string.Format("XmlInsert() Error: insertMethod '{0}' is invalid", insertMethod));
					return null;
			}

			// The returned wrapper points to the inserted copy, not to nodeToInsert, so later
			// edits to nodeToInsert do not affect the tree.
			return new AseXmlNode(newNode);
		}

		[ActionAttr("XmlDelete_DescriptionKey")]
		[ActionParam("AseXmlNode_object")]
		public void XmlDelete(AseContext context, [ActionParam(ActionParamType.Enum, "XmlDelete_param_deleteMethod")] XmlNodeDeleteMethod deleteMethod)
		{
			if (!ValidateIsElement(context))
			{
				return;
			}

			switch (deleteMethod)
			{
				case XmlNodeDeleteMethod.DeleteNode:
				if (_node.ParentNode != null)
				{
					_node.ParentNode.RemoveChild(_node);
				}
				// After deletion the wrapper holds null, so every later element action on it fails
				// ValidateIsElement and returns empty or null.
				_node = null;
				break;

				case XmlNodeDeleteMethod.DeleteChildren:
				// Children are removed from index 0 until none remain, because removing by an
				// increasing index would skip nodes as the collection shifts.
				while(_node.HasChildNodes)
				{
					_node.RemoveChild(_node.ChildNodes[0]);
				}
				break;

				case XmlNodeDeleteMethod.DeleteAttributes:
				// DeleteAttributes keeps the children, while DeleteChildrenAndAttributes uses
				// RemoveAll, which clears both.
				_node.Attributes.RemoveAll();
				break;

				case XmlNodeDeleteMethod.DeleteChildrenAndAttributes:
				_node.RemoveAll();
				break;

				default:
					EngineFuncs.DbPrint(context, string.Format("XmlDeleteNode() Error: deleteMethod '{0}' is invalid", deleteMethod));
					break;
			}
		}

		[ActionAttr(ActionFlags.LH, "XmlSortNodeList_DescriptionKey")]
		public static int XmlSortNodeList(AseContext context, [ActionParam("XmlSortNodeList_param_nodeList")] AseListVar nodeList,
		                                  [ActionParam(ActionParamType.Enum, "XmlNodeListSort_param_noresult")] XmlSortNoResultBehavior noResultBehavior,
		                                  [ActionParam("XmlSortNodeList_param_xPathQuery")] string xPathQuery)
		{
			return XmlSortNodeList(context, nodeList, noResultBehavior, xPathQuery, null);
		}

		[ActionAttr("XmlSortNodeList_DescriptionKey")]
		public static int XmlSortNodeList(AseContext context, [ActionParam("XmlSortNodeList_param_nodeList")] AseListVar nodeList,
		                                  [ActionParam(ActionParamType.Enum, "XmlNodeListSort_param_noresult")] XmlSortNoResultBehavior noResultBehavior,
		                                  [ActionParam("XmlSortNodeList_param_xPathQueryTemplate")] string xPathQueryTemplate,
		                                  [ActionParam("XmlSortNodeList_param_queryParams")] params object[] queryParams)
		{
			if (nodeList == null)
			{
				EngineFuncs.DbPrint(context, string.Format("XmlSortNodeList() Error: 'nodeList' is null"));
				return 0;
			}

			if (string.IsNullOrEmpty(xPathQueryTemplate))
			{
				EngineFuncs.DbPrint(context, string.Format("XmlSortNodeList() Error: query is null or the empty string"));
				// An empty query also empties the caller's list, so the caller sees no items and a
				// count of 0.
				nodeList.Clear();
				return 0;
			}

			//now create a sorted dictionary and execute the query against each value
			List<AseVariable> noResultList = new List<AseVariable>();

			//get the sorted dictionary, with the invariant culture comparer
			var sortedList = new SortedDictionary<string, List<AseVariable>>(StringComparer.InvariantCulture);
			int sortedItemCount = 0;
			//now iterate all the list items adding them to the sorted list
			foreach (AseVariable var in nodeList.EnumItems())
			{
				AseXmlNode node = var.Value as AseXmlNode;
				if (node != null)
				{
					string nodeValue = node.XmlGetValue(context, xPathQueryTemplate, queryParams);
					if (nodeValue == null)
					{
						//if no value was returned, add it to the end of the return list
						noResultList.Add(var);
						continue;
					}

					// The sort key is the XPath result string compared with the invariant culture,
					// so "10" sorts before "9". Items that are not AseXmlNode values are dropped
					// from the rebuilt list.
					List<AseVariable> sameValueItems;
					if (!sortedList.TryGetValue(nodeValue, out sameValueItems))
					{
						sameValueItems = new List<AseVariable>();
						sortedList.Add(nodeValue, sameValueItems);
					}
					sameValueItems.Add(var);
					sortedItemCount++;
				}
			}

			// The result size depends on the mode. For example, with 5 sorted items and 2 without
			// a result, Delete gives 5 and PlaceAtFront or PlaceAtEnd gives 7.
			int sortedListCount = sortedItemCount;
			if (noResultBehavior != XmlSortNoResultBehavior.Delete)
			{
				sortedListCount += noResultList.Count;
			}

			//now rebuild the original list in the sorted order
			AseVariable[] retArray = new AseVariable[sortedListCount];
			int indx = 0;

			//if any items did not return a result, this will place them at the front of the list
			if (noResultBehavior == XmlSortNoResultBehavior.PlaceAtFront)
			{
				//copy the items to the first part of the list
				noResultList.CopyTo(retArray);
				// The sorted items start after the no-result items, so with 2 no-result items the
				// first sorted item lands at index 2.
				indx = noResultList.Count;
			}

			//now enumerate the sorted list adding it to the array
			foreach (KeyValuePair<string, List<AseVariable>> valPair in sortedList)
			{
				foreach (AseVariable item in valPair.Value)
				{
					retArray[indx++] = item;
				}
			}

			//now copy our no result to the end of the list
			if (noResultBehavior == XmlSortNoResultBehavior.PlaceAtEnd)
			{
				//copy the items to the last part of the list
				noResultList.CopyTo(retArray, indx);
			}

			//clear the original list and set the values
			nodeList.Clear();
			// The list is cleared before it is refilled, so the returned count is the new length
			// of the list and not the number of items passed in.
			nodeList.SetValues(retArray);

			return retArray.Length;
		}

		#endregion

		#endregion Actions

		#region private helpers

		/// <summary>
		/// Validates that our internal node is valid and is an element.
		/// </summary>
		/// <param name="context">Context to show error info.</param>
		/// <returns>true if the node is an element node, or false if not.</returns>
		[ActionAttr(true)]
		private bool ValidateIsElement(AseContext context)
		{
			//make sure the node is an element node
			if (_node == null || _node.NodeType != XmlNodeType.Element)
			{
				EngineFuncs.DbPrint(context, string.Format("Error: internal node is null or not an element"));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the attribute with the specified name or null if not found.
		/// </summary>
		/// <param name="attributeName">Attribute name to find, attribute names are case insensitive.</param>
		/// <returns>The attribute found, or null if one cannot be found</returns>
		[ActionAttr(true)]
		private XmlAttribute GetAttribute(AseContext context, string attributeName)
		{
			for (int i = 0; i < _node.Attributes.Count; i++)
			{
				// Attribute names are matched ignoring case, so "ID" finds an existing "id". The
				// first match in document order wins.
				if (string.Equals(attributeName, _node.Attributes[i].Name, StringComparison.OrdinalIgnoreCase))
				{
					return _node.Attributes[i];
				}
			}
			return null;
		}

		[ActionAttr(true)]
		private XmlNode GetInsertNode(AseContext context, AseXmlNode fromNode)
		{
			if (_node == null || _node.NodeType != XmlNodeType.Element ||
				fromNode == null || fromNode._node == null || fromNode._node.NodeType != XmlNodeType.Element)
			{
				return null;
			}

			// A node from the same document is deep-cloned, so the caller's node stays where it
			// is. A node from another document has to be imported, because XmlNode cannot be
			// appended across documents. Either way, the caller's node is never moved.
			XmlNode newNode = fromNode._node;
			// Both paths give a copy owned by this node's document, which AppendChild,
			// InsertBefore and ReplaceChild require.
			if (newNode.OwnerDocument == _node.OwnerDocument)
			{
				newNode = newNode.CloneNode(true);
			}
			else
			{
				newNode = _node.OwnerDocument.ImportNode(newNode, true);
			}

			return newNode;
		}

		/// <summary>
		/// Executes the xpath query against the receiver node.
		/// </summary>
		/// <param name="context">Context to show error info.</param>
		/// <param name="xPathQueryTemplate">XPath query to execute.</param>
		/// <returns>XPathNavigator object, or null if the query fails.</returns>
		[ActionAttr(true)]
		private XPathNavigator SelectSingleNode(AseContext context, string xPathQueryTemplate, params object[] queryParams)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			try
			{
				//get an expression from the cache, or compile and add it to the cache
				XPathExpression expression;
				// The cache is static and keyed by the raw query text, so all instances share
				// compiled expressions. The same text always reuses the same compiled form,
				// whichever node runs it.
				if (_cachedExpressions.Contains(xPathQueryTemplate))
				{
					expression = _cachedExpressions[xPathQueryTemplate];
				}
				else
				{
					expression = XmlDynamicContext.Compile(xPathQueryTemplate);
					_cachedExpressions.Add(xPathQueryTemplate, expression);
				}

				XPathNavigator navigator = null;
				if (queryParams == null || queryParams.Length == 0)
				{
					//the select single node wants an expression
					navigator = _node.CreateNavigator().SelectSingleNode(expression);
				}
				else
				{
					//now add all parameters in the template, the 0 index is the item to match, we should
					//start at 1
					XmlDynamicContext xmlContext = new XmlDynamicContext();
					for (int i = 0; i < queryParams.Length; i++)
					{
						// Parameters bind as $var1, $var2 and so on. Index 0 of queryParams
						// becomes var1, so a template referring to $var1 receives the first
						// parameter.
						xmlContext.AddVariable("var" + (i + 1), queryParams[i]);
					}

					//set and execute the query
					XPathExpression exp = expression.Clone();
					exp.SetContext(xmlContext);
					navigator = _node.CreateNavigator().SelectSingleNode(exp);
				}

				return navigator;
			}
			catch(Exception e)
			{
				EngineFuncs.DbPrint(context, string.Format("XPath({0}) Error: {1}", xPathQueryTemplate, e.Message));
			}

			return null;
		}

		/// <summary>
		/// Executes the xpath query against the receiver node.
		/// </summary>
		/// <param name="context">Context to show error info.</param>
		/// <param name="xPathQueryTemplate">XPath query to execute.</param>
		/// <returns>XPathNodeIterator object, or null if the query fails.</returns>
		[ActionAttr(true)]
		private XPathNodeIterator SelectMultipleNodes(AseContext context, string xPathQueryTemplate, params object[] queryParams)
		{
			if (!ValidateIsElement(context))
			{
				return null;
			}

			try
			{
				//get an expression from the cache, or compile and add it to the cache
				XPathExpression expression;
				// This uses the same shared cache as SelectSingleNode, so a query compiled by
				// either method is reused by both.
				if (_cachedExpressions.Contains(xPathQueryTemplate))
				{
					expression = _cachedExpressions[xPathQueryTemplate];
				}
				else
				{
					expression = XmlDynamicContext.Compile(xPathQueryTemplate);
					_cachedExpressions.Add(xPathQueryTemplate, expression);
				}

				XPathNodeIterator nodeIterator = null;
				if (queryParams == null || queryParams.Length == 0)
				{
					//the select wants an expression
					nodeIterator = _node.CreateNavigator().Select(expression);
				}
				else
				{
					//now add all parameters in the template, the 0 index is the item to match, we should
					//start at 1
					XmlDynamicContext xmlContext = new XmlDynamicContext();
					// Parameters bind the same way here: queryParams[0] becomes $var1.
					for (int i = 0; i < queryParams.Length; i++)
					{
						xmlContext.AddVariable("var" + (i + 1), queryParams[i]);
					}

					//set and execute the query
					XPathExpression exp = expression.Clone();
					exp.SetContext(xmlContext);
					nodeIterator = _node.CreateNavigator().Select(exp);
				}

				return nodeIterator;
			}
			catch(Exception e)
			{
				EngineFuncs.DbPrint(context, string.Format("XPath({0}) Error: {1}", xPathQueryTemplate, e.Message));
			}

			return null;
		}

		/// <summary>
		/// Escapes the '<', '>', '&', '"' and ''' codes in the text to escape.
		/// If textToEscape is null or empty it returns textToEscape
		/// </summary>
		/// <param name="textToEscape">Text to convert.</param>
		/// <returns>Returns a string with escaped values.</returns>
		[ActionAttr(true)]
		private static string EscapeText(string textToEscape)
		{
			if (string.IsNullOrEmpty(textToEscape))
			{
				return textToEscape;
			}

			// SecurityElement.Escape replaces the five XML-special characters with entity
			// references. Null or empty input is returned as it is.
			return SecurityElement.Escape(textToEscape);
		}

		/// <summary>
		/// Checks whether name is already a valid code identifier.
		/// </summary>
		/// <param name="name">String to check.</param>
		/// <returns>True if the name is valid, false if not</returns>
		[ActionAttr(true)]
		private static bool IsNameValid(string name)
		{
			// A name counts as valid only if CodeIdentifier.MakeValid leaves it unchanged. This is
			// stricter than XML naming rules; for example, a name containing a hyphen is rejected
			// even though it is a legal XML name.
			return string.Equals(CodeIdentifier.MakeValid(name),
			                     name, StringComparison.Ordinal);
		}

		/// <summary>
		/// Returns a string that represents a valid code identifier for name.
		/// </summary>
		/// <param name="name">String to check.</param>
		/// <returns>A valid code identifier made from the name.</returns>
		[ActionAttr(true)]
		private static string ValidateName(string name)
		{
			return CodeIdentifier.MakeValid(name);
		}

		/// <summary>
		/// Returns the value for a given XmlNode.
		/// </summary>
		/// <param name="node">Node to get the value from.</param>
		/// <returns>The first text child value for an element, or the InnerText otherwise.</returns>
		[ActionAttr(true)]
		private static string GetNodeValue(XmlNode node)
		{
			//the text value for an element is its first text child
			if (node.NodeType == XmlNodeType.Element)
			{
				//enumerate all the child nodes
				for(int i = 0; i < node.ChildNodes.Count; i++)
				{
					//we want to find the first text child node
					if (node.ChildNodes[i].NodeType == XmlNodeType.Text)
					{
						return node.ChildNodes[i].Value;
					}
				}

				// An element with no direct text child gives null, not an empty string.
				// XmlSortNodeList treats that null as "no result".
				return null;
			}
			else
			{
				//otherwise we are an attribute, just return the value
				return node.InnerText;
			}
		}

		/// <summary>
		/// Sets the value for the specified node.
		/// </summary>
		/// <param name="node">Node to set value to.</param>
		/// <param name="newValue">Value to set</param>
		/// <returns>True if the value was set, or false if not.</returns>
		[ActionAttr(true)]
		private static bool SetNodeValue(XmlNode node, string newValue)
		{
			//the text value for an element is its first text child
			if (node.NodeType == XmlNodeType.Element)
			{
				bool bSet = false;

				//enumerate all the child nodes
				for(int i = 0; i < node.ChildNodes.Count; i++)
				{
					//we want to find the first text child node
					if (node.ChildNodes[i].NodeType == XmlNodeType.Text)
					{
						// Only the first text child changes. Any later text nodes keep their old
						// content.
						node.ChildNodes[i].Value = newValue;
						bSet = true;
						break;
					}
				}

				// When an element has no direct text child, the new text goes in front of any
				// existing child elements so it is found first by GetNodeValue.
				if (!bSet)
				{
					//add a text node
					node.PrependChild(node.OwnerDocument.CreateTextNode(newValue));
				}
			}
			else
			{
				//otherwise we are an attribute, just set the value
				node.InnerText = newValue;
			}

			return true;
		}

		/// <summary>
		/// Creates an Xml node from the specified xml string.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="xmlString">Xml string to convert.</param>
		/// <returns>Xml node or null on error.</returns>
		[ActionAttr(true)]
		private static XmlNode CreateNode(AseContext context, string xmlString)
		{
			if (string.IsNullOrEmpty(xmlString))
			{
				EngineFuncs.DbPrint(context ,"CreateNode() Error: xmlString was null or empty.");
				return null;
			}

			try
			{
				// Comments and whitespace-only text are dropped while parsing. A reloaded node
				// therefore has no whitespace text children that could be read as its value.
				XmlReaderSettings xmlSettings = new XmlReaderSettings();
				xmlSettings.IgnoreComments = true;
				xmlSettings.IgnoreWhitespace = true;
				using(XmlReader reader = XmlReader.Create(new StringReader(xmlString), xmlSettings))
				{
					//create the xml document
					XmlDocument doc = new XmlDocument();
					doc.Load(reader);

					//now get the xml node
					return doc.DocumentElement;
				}
			}
			catch(Exception e)
			{
				EngineFuncs.DbPrint(context, string.Format("CreateNode() Error: {1}, input was '{0}'", xmlString, e.Message));
				return null;
			}
		}

		[ActionAttr("NewXmlNodeFromLCLActivityID_action")]
		public static AseXmlNode NewXmlNodeFromLCLActivityID(AseContext context,
			[ActionParam("NewXmlNodeFromLCLActivityID_param_Id")] string activityID)
		{
            return NewXmlNodeFromLCLActivityID_private(context, activityID, null, null);
		}

		[ActionAttr("NewXmlNodeFromLCLActivityID_action")]
		public static AseXmlNode NewXmlNodeFromLCLActivityID(AseContext context,
			[ActionParam("NewXmlNodeFromLCLActivityID_param_Id")] string activityID,
			[ActionParam("NewXmlNodeFromLCLActivityID_param_contentSetName")] string contentSetName)
		{
            return NewXmlNodeFromLCLActivityID_private(context, activityID, contentSetName, null);
		}

        [ActionAttr("NewXmlNodeFromLCLActivityID_action")]
        public static AseXmlNode NewXmlNodeFromLCLActivityID(AseContext context,
            [ActionParam("NewXmlNodeFromLCLActivityID_param_Id")] string activityID,
            [ActionParam("NewXmlNodeFromLCLActivityID_param_contentSetName")] string contentSetName,
            [ActionParam("NewXmlNodeFromLCLActivityID_culture_param_Id")] string CultureCode)
        {
            return NewXmlNodeFromLCLActivityID_private(context, activityID, contentSetName, CultureCode);
        }

        private static AseXmlNode NewXmlNodeFromLCLActivityID_private(AseContext context, string activityID, string contentSetName, string CultureCode)
		{
			int id;

			// Text that is not a number, or is outside the Int32 range, is rejected before any
			// network call is made.
			if (!Int32.TryParse(activityID, out id))
			{
				EngineFuncs.DbPrint(context, string.Format("NewXmlNodeFromLCLActivityID() Error: activityID param was '{0}' which could not be converted to an integer.", activityID));
				return null;
			}

			string lclDataUrl = LCL_Helpers.GetLclDataUrl();
			string lclMediaUrl = LCL_Helpers.GetLclMediaUrl();

			LclAssetDownloader downloader = new LclAssetDownloader(lclDataUrl, lclMediaUrl);
			// A null result means the downloader has already reported the error.
			XmlNode node = downloader.GetXmlNodeFromWebService(context, id, contentSetName, CultureCode, LCL_WebServiceQueryType.ActivityId);

			//if we got no node, the error was printed so we just return
			if (node == null)
			{
				return null;
			}

			//now we create our xml node and embed any data.. anything referenced with a de://lcl url has to be
			//downloaded and cached locally
			AseXmlNode aseNode = new AseXmlNode(node);
			// Embedding runs after the node is wrapped, so referenced assets are fetched through
			// the same downloader and written into this node.
			LCL_Helpers.EmbedLclData(context, aseNode, downloader.GetAssetFromWebService);
			//return the node
			return aseNode;
		}


		[ActionAttr("NewXmlNodeFromLCLID_action")]
		public static AseXmlNode NewXmlNodeFromLCLID(AseContext context,
			[ActionParam("NewXmlNodeFromLCLID_param_Id")] string lclID,
			[ActionParam("NewXmlNodeFromLCLActivityID_param_contentSetName")] string contentSetName)
		{
            return NewXmlNodeFromLCLID_private(context, lclID, contentSetName, null);
		}

        [ActionAttr("NewXmlNodeFromLCLID_action")]
        public static AseXmlNode NewXmlNodeFromLCLID(AseContext context,
            [ActionParam("NewXmlNodeFromLCLID_param_Id")] string lclID,
            [ActionParam("NewXmlNodeFromLCLActivityID_param_contentSetName")] string contentSetName,
            [ActionParam("NewXmlNodeFromLCLActivityID_culture_param_Id")] string CultureCode)
        {
            return NewXmlNodeFromLCLID_private(context, lclID, contentSetName, CultureCode);
        }

        private static AseXmlNode NewXmlNodeFromLCLID_private(AseContext context, string lclID, string contentSetName, string CultureCode)
		{
			int id;

			if (!Int32.TryParse(lclID, out id))
			{
				EngineFuncs.DbPrint(context, string.Format("NewXmlNodeFromLCLID() Error: lclID param was '{0}' which could not be converted to an integer.", lclID));
				return null;
			}

			string lclDataUrl = LCL_Helpers.GetLclDataUrl();
			string lclMediaUrl = LCL_Helpers.GetLclMediaUrl();

			LclAssetDownloader downloader = new LclAssetDownloader(lclDataUrl, lclMediaUrl);
			XmlNode node = downloader.GetXmlNodeFromWebService(context, id, contentSetName, CultureCode, LCL_WebServiceQueryType.LCLID);

			//if we got no node, the error was printed so we just return
			if (node == null)
			{
				return null;
			}

			//now we create our xml node and embed any data.. anything referenced with a de://lcl url has to be
			//downloaded and cached locally
			AseXmlNode aseNode = new AseXmlNode(node);
			LCL_Helpers.EmbedLclData(context, aseNode, downloader.GetAssetFromWebService);
			//return the node
			return aseNode;
		}

		[ActionAttr("NewXmlNodeFromContentSetName_action")]
		public static AseXmlNode NewXmlNodeFromContentSetName(AseContext context, 
		                                                      [ActionParam("NewXmlNodeFromLCLActivityID_param_contentSetName")] string contentSetName)
		{
            return NewXmlNodeFromContentSetName_private(context, contentSetName, null);
		}

        [ActionAttr("NewXmlNodeFromContentSetName_action")]
        public static AseXmlNode NewXmlNodeFromContentSetName(AseContext context,
            [ActionParam("NewXmlNodeFromLCLActivityID_param_contentSetName")] string contentSetName, 
            [ActionParam("NewXmlNodeFromLCLActivityID_culture_param_Id")] string CultureCode)
        {
            return NewXmlNodeFromContentSetName_private(context, contentSetName, CultureCode);
        }

        private static AseXmlNode NewXmlNodeFromContentSetName_private(AseContext context, string contentSetName, string CultureCode)
		{
			string lclDataUrl = LCL_Helpers.GetLclDataUrl();
			string lclMediaUrl = LCL_Helpers.GetLclMediaUrl();

			LclAssetDownloader downloader = new LclAssetDownloader(lclDataUrl, lclMediaUrl);
            // -1 is passed as the id because this query type selects by content set only.
            XmlNode node = downloader.GetXmlNodeFromWebService(context, -1, contentSetName, CultureCode, LCL_WebServiceQueryType.ContentSetOnly);

			//if we got no node, the error was printed so we just return
			if (node == null)
			{
				return null;
			}

			//now we create our xml node and embed any data.. anything referenced with a de://lcl url has to be
			//downloaded and cached locally
			AseXmlNode aseNode = new AseXmlNode(node);
			LCL_Helpers.EmbedLclData(context, aseNode, downloader.GetAssetFromWebService);
			//return the node
			return aseNode;
		}

		[ActionAttr("NewXmlNodeFromLCL_action")]
		public static AseXmlNode NewXmlNodeFromLCL(AseContext context, 
		                                           [ActionParam("NewXmlNodeFromLCL_param_DataTemplate")] string activityDataTemplate)
		{
            return NewXmlNodeFromLCL_private(context, activityDataTemplate, null);
		}

        [ActionAttr("NewXmlNodeFromLCL_action")]
        public static AseXmlNode NewXmlNodeFromLCL(AseContext context,
            [ActionParam("NewXmlNodeFromLCL_param_DataTemplate")] string activityDataTemplate,
            [ActionParam("NewXmlNodeFromLCLActivityID_culture_param_Id")] string CultureCode)
        {
            return NewXmlNodeFromLCL_private(context, activityDataTemplate, CultureCode);
        }

        private static AseXmlNode NewXmlNodeFromLCL_private(AseContext context, string activityDataTemplate, string CultureCode)
		{
			//get URL where the LCL service is running and where the media can be downloaded
			string lclDataUrl = LCL_Helpers.GetLclDataUrl();
			string lclMediaUrl = LCL_Helpers.GetLclMediaUrl();

			EngineFuncs.DbPrint(context, string.Format("Using LCL URL '{0}' and media URL '{1}'", lclDataUrl, lclMediaUrl));

			//create UTF8 encoded POST data, which is just the Request=template
			string postData = "Request=" + activityDataTemplate;
			// The template is appended without URL encoding, so any '&', '=' or '+' in it changes
			// how the form body is read by the receiver.
			byte[] encodedData = Encoding.UTF8.GetBytes(postData);

			string webResponse = null;

			//wrap this in a try catch in case the connection is down
			try
			{
				//execute the web request
				HttpWebRequest request = WebRequest.Create(lclDataUrl + @"/LCLRequestHandler.ashx") as HttpWebRequest;
				request.KeepAlive = true;
				// Cache bypass makes sure each call fetches fresh content and does not use a
				// stored response.
				request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);
				// Clearing Expect stops the request from sending "100-continue" before the body,
				// so the POST goes out in a single exchange.
				request.Expect = null;	//clear out the expect header
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				// The timeout is in milliseconds, so 240000 allows four minutes before the request
				// fails into the catch block.
				request.Timeout = 240000; 
				// ContentLength is the byte count of the UTF-8 body, not the character count.
				// Non-ASCII characters take more than one byte.
				request.ContentLength = encodedData.Length;
				using(Stream writeStream = request.GetRequestStream()) 
				{
					// so we can post now
					writeStream.Write(encodedData, 0, encodedData.Length);
				}

				using(HttpWebResponse httpResponse = request.GetResponse() as HttpWebResponse)
				{
					// GetResponse throws on HTTP error codes, so the catch block reports those.
					// This branch only covers a response that is not HTTP.
					if (httpResponse == null)
					{
						EngineFuncs.DbPrint(context, string.Format("NewXmlNodeFromLCL webResponse was null. Request was:\r\n{0}", activityDataTemplate));
						return null;
					}

					//get the response stream
					using(StreamReader resultReader = new StreamReader(httpResponse.GetResponseStream()))
					{
						//read and return all the data
						webResponse = resultReader.ReadToEnd();
					}
				}
			}
			catch (Exception e)
			{
				WebException webEx = e as WebException;
				if (webEx != null && webEx.Response != null)
					webEx.Response.Close();
				EngineFuncs.DbPrint(context, string.Format("NewXmlNodeFromLCL failed Error: {0}\r\nRequest was:\r\n{1}", e.Message, activityDataTemplate));
				return null;
			}

			if (string.IsNullOrEmpty(webResponse))
			{
				EngineFuncs.DbPrint(context, string.Format("NewXmlNodeFromLCL webResponse returned null or empty string.  Request was:\r\n{0}", activityDataTemplate));
				return null;
			}

			XmlNode lclNode = null;

			try
			{
				//we need to use an xmlreader, because just using load will error as it tries to resolve xml namespaces
				XmlReaderSettings xmlSettings = new XmlReaderSettings();
				xmlSettings.IgnoreComments = true;
				xmlSettings.IgnoreWhitespace = true;
				using(XmlReader reader = XmlReader.Create(new StringReader(webResponse), xmlSettings))
				{
					//now load the actual document
					XmlDocument doc = new XmlDocument();
					// The parse happens outside the request's try block, so network failures and
					// malformed XML are reported with separate messages.
					doc.Load(reader);
					lclNode = doc.DocumentElement;
				}
			}
			catch(Exception e)
			{
				string str = string.Format("Failed parsing response as Xml URL: '{0}' Error: {1} Response text:\r\n{2}\r\nTemplate:\r\n{3}",
				                        lclDataUrl, e.Message, webResponse, activityDataTemplate);
				EngineFuncs.DbPrint(context, str);
				return null;
			}

			//now we create our xml node and embed any data.. anything referenced with a de://lcl url has to be
			//downloaded and cached locally
			AseXmlNode aseNode = new AseXmlNode(lclNode);
			// A separate downloader is created here only to fetch the media referenced in the
			// response. The document itself was fetched directly above.
			LclAssetDownloader dl = new LclAssetDownloader(lclDataUrl, lclMediaUrl);
			LCL_Helpers.EmbedLclData(context, aseNode, dl.GetAssetFromWebService);
			//return the node
			return aseNode;
		}

		#endregion

		#region Private helper classes

		/// <summary>
		/// Private helper class to store results for sorting.
		/// </summary>
		private class XmlNodeSortItem
		{
			/// <summary>
			/// The fields hold a node and its sort value as a pair.
			/// </summary>
			public AseXmlNode _node;
			public string _value;

			public XmlNodeSortItem(AseXmlNode node, string value)
			{
				_node = node;
				_value = value;
			}
		}

		#endregion
		
		#region Private member variables
		/// <summary>
		/// Cache of compiled xpath expressions
		/// </summary>
		private static LruCache<string, XPathExpression> _cachedExpressions =
			new LruCache<string, XPathExpression>(100);
		#endregion
		
		#region Public member variables
		/// <summary>
		/// _node holds the current node that is being wrapped by AseXmlNode.
		/// </summary>
		public XmlNode _node;
		#endregion
	}
}
