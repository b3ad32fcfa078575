/*
 * Turns an XML document into one markup string and writes it as this control's whole output.
 * Render calls BuildFrameset, which loads the XML, reads a fixed set of nodes, attributes and
 * texts from it, and splices them between literal fragments in a fixed order. JoinAttributeValues
 * merges one attribute from the first few nodes of a list. Every XPath, attribute name, separator
 * and fragment comes from GetResourceString, so the expected shape of the XML is defined there.
 */
using System.Text;
using System.Web.UI;
using System.Xml;

namespace DorleRen.Structure.Model
{
    public abstract class FramesetModel : System.Web.UI.UserControl
    {
		/// <summary>
		/// Renders the frameset that BuildFrameset makes from the XML map (setting RS106).
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			// Nothing else is written, so the control's output is exactly the built string.
			writer.Write(BuildFrameset());
		}

		/// <summary>
		/// If any node or attribute read below is absent, a NullReferenceException is thrown, and
		/// nothing is written for this control.
		/// </summary>
		private string BuildFrameset()
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, the document does not load external DTDs or entities that the XML
			// refers to.
			xmlDoc.XmlResolver = null;
			// The XML text is the string ReadCachedFile returns for the path ResolveFilePath
			// gives. LoadXml throws an XmlException if that text is not well-formed.
			xmlDoc.LoadXml(global::PathUtilities.ConfigLoader.ReadCachedFile(global::PathUtilities.ConfigLoader.ResolveFilePath(GetResourceString(106))));

			XmlNode rootNode = xmlDoc.SelectSingleNode(GetResourceString(4924));
			string rootFirstAttribute = rootNode.Attributes[GetResourceString(4976)].Value;
			string rootSecondAttribute = rootNode.Attributes[GetResourceString(4990)].Value;

			// This list must hold at least four nodes. Nodes past the fourth are ignored, and with
			// fewer, the read at index 3 throws.
			XmlNodeList sections = xmlDoc.SelectNodes(GetResourceString(5008));
			string firstSectionText = sections[0].InnerText;
			string secondSectionText = sections[1].InnerText;
			XmlNode thirdSection = sections[2];
			string fourthSectionText = sections[3].InnerText;

			// All eight lookups are relative to the third section, so each path must match inside
			// that node.
			XmlNode firstItem = thirdSection.SelectSingleNode(GetResourceString(5072));
			XmlNode secondItem = thirdSection.SelectSingleNode(GetResourceString(5140));
			XmlNode thirdItem = thirdSection.SelectSingleNode(GetResourceString(5208));
			XmlNode fourthItem = thirdSection.SelectSingleNode(GetResourceString(5238));
			XmlNode fifthItem = thirdSection.SelectSingleNode(GetResourceString(5306));
			XmlNode sixthItem = thirdSection.SelectSingleNode(GetResourceString(5374));
			XmlNode seventhItem = thirdSection.SelectSingleNode(GetResourceString(5404));
			XmlNode eighthItem = thirdSection.SelectSingleNode(GetResourceString(5472));

			// Only six of the eight items have this attribute read. The third and sixth supply
			// just their text.
			string itemAttributeName = GetResourceString(5540);
			string firstItemText = firstItem.InnerText;
			string secondItemText = secondItem.InnerText;
			string thirdItemText = thirdItem.InnerText;
			string fourthItemText = fourthItem.InnerText;
			string fifthItemText = fifthItem.InnerText;
			string sixthItemText = sixthItem.InnerText;
			string seventhItemText = seventhItem.InnerText;
			string eighthItemText = eighthItem.InnerText;
			string firstItemAttribute = firstItem.Attributes[itemAttributeName].Value;
			string secondItemAttribute = secondItem.Attributes[itemAttributeName].Value;
			string fourthItemAttribute = fourthItem.Attributes[itemAttributeName].Value;
			string fifthItemAttribute = fifthItem.Attributes[itemAttributeName].Value;
			string seventhItemAttribute = seventhItem.Attributes[itemAttributeName].Value;
			string eighthItemAttribute = eighthItem.Attributes[itemAttributeName].Value;

			// This reuses the same section list, taking the named attribute from its first four
			// nodes.
			string sectionValues = JoinAttributeValues(sections, 4, GetResourceString(5562));
			string firstGroupValues = JoinAttributeValues(xmlDoc.SelectNodes(GetResourceString(5574)), 5, GetResourceString(5666));
			string secondGroupValues = JoinAttributeValues(xmlDoc.SelectNodes(GetResourceString(5678)), 2, GetResourceString(5562));
			string thirdGroupValues = JoinAttributeValues(xmlDoc.SelectNodes(GetResourceString(5808)), 2, GetResourceString(5562));
			string fourthGroupValues = JoinAttributeValues(xmlDoc.SelectNodes(GetResourceString(5938)), 2, GetResourceString(5562));

			// The order of these appends fixes the output order. Moving one moves its fragment,
			// and values are inserted as they stand, with no encoding.
			StringBuilder builder = new StringBuilder("");
			builder.Append(GetResourceString(6068));
			builder.Append(GetResourceString(6276));
			builder.Append(GetResourceString(6294));
			// The root's second attribute is placed before its first in the output.
			builder.Append(GetResourceString(6312) + rootSecondAttribute + GetResourceString(6436));
			builder.Append(GetResourceString(6446) + rootFirstAttribute + GetResourceString(6464));
			builder.Append(GetResourceString(6486));
			builder.Append(GetResourceString(6506) + sectionValues + GetResourceString(6542));
			builder.Append(GetResourceString(6682) + firstSectionText + GetResourceString(6714));
			builder.Append(GetResourceString(6682) + secondSectionText + GetResourceString(6802));
			builder.Append(GetResourceString(6924) + firstGroupValues + GetResourceString(6982));
			builder.Append(GetResourceString(7108) + secondGroupValues + GetResourceString(7152));
			builder.Append(GetResourceString(7282) + firstItemText + GetResourceString(7322) + firstItemAttribute + GetResourceString(7380));
			builder.Append(GetResourceString(7282) + secondItemText + GetResourceString(7410) + secondItemAttribute + GetResourceString(7380));
			builder.Append(GetResourceString(7468));
			builder.Append(GetResourceString(7504) + thirdItemText + GetResourceString(7540));
			builder.Append(GetResourceString(7108) + thirdGroupValues + GetResourceString(7628));
			builder.Append(GetResourceString(7282) + fourthItemText + GetResourceString(7758) + fourthItemAttribute + GetResourceString(7380));
			builder.Append(GetResourceString(7282) + fifthItemText + GetResourceString(7816) + fifthItemAttribute + GetResourceString(7380));
			builder.Append(GetResourceString(7468));
			builder.Append(GetResourceString(7504) + sixthItemText + GetResourceString(7874));
			builder.Append(GetResourceString(7108) + fourthGroupValues + GetResourceString(7962));
			builder.Append(GetResourceString(7282) + seventhItemText + GetResourceString(8092) + seventhItemAttribute + GetResourceString(7380));
			builder.Append(GetResourceString(7282) + eighthItemText + GetResourceString(8150) + eighthItemAttribute + GetResourceString(7380));
			builder.Append(GetResourceString(7468));
			builder.Append(GetResourceString(8208));
			builder.Append(GetResourceString(6682) + fourthSectionText + GetResourceString(8240));
			builder.Append(GetResourceString(8328));
			builder.Append(GetResourceString(8356));
			builder.Append(GetResourceString(8394));
			builder.Append(GetResourceString(8436));
			return builder.ToString();
		}

		/// <summary>
		/// Reads attributeName from nodes 0 to count-1 and joins the values with the separator from
		/// resource 4892. For example, with count 2 and values "a" and "b", the result is "a", then
		/// the separator, then "b".
		/// </summary>
		private static string JoinAttributeValues(XmlNodeList nodes, int count, string attributeName)
		{
			string[] values = new string[count];
			for (int index = 0; index < count; index++)
			{
				// Indexing past the end of an XmlNodeList returns null, so a list shorter than
				// count, or a node lacking the attribute, throws here.
				values[index] = nodes[index].Attributes[attributeName].Value;
			}
			return string.Join(GetResourceString(4892), values);
		}

		/// <summary>
		/// Every literal in this class goes through this one lookup by numeric id.
		/// </summary>
		private static string GetResourceString(int id)
		{
			return global::Resources.ResourceStrings.GetString(id);
		}
	}
}
