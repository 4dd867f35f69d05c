/*
 * Reads typed values out of XML attributes. Each getter looks up one attribute on a node and
 * parses its text as a bool, integer, double, string, version, DebugDevType or comma-separated
 * number list. Most fall back to a default, or leave a ref argument alone, when the node is null
 * or the attribute is absent or empty. Fractional numbers are parsed with '.' as the decimal
 * separator whatever the machine's culture. ReadComboItemList and ReadLibraryElementVect build on
 * GetXMLInt to fill ComboItem and LibraryElemInfo collections from child elements.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Globalization;


namespace Shared
{
    /// <summary>
    /// Classe di utilità da utilizzare nei progetti C#
    /// </summary>
    public class XMLUtility
    {
        #region Ricerca valori di attributi dal nodo XMLNode T_node

        /// <summary>
        /// Ottiene il valore dell'attributo "attributeName" all'interno del nodo XML "node".
        /// </summary>
        /// <param name="node">nodo XML dei quali ottenere il valore dell'attributo desiderato</param>
        /// <param name="attributeName">nome del'attributo che vogliamo leggere</param>
        /// <param name="defaultValue">valore di default in base al quale restituire il valore letto</param>
        public static bool? GetXMLBool(XmlNode node, String attributeName, bool? defaultValue) // flag null
        {
            bool? retValue = defaultValue;

            if (node == null)
                return retValue;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            // Only the exact texts T and 1 give true, F and 0 give false, and -1 and 2 give null.
            // The match is case-sensitive, so any other text, such as true, keeps defaultValue.
            if (s != null && s.Length > 0)
            {
                if (s == "T")
                    retValue = true;
                if (s == "F")
                    retValue = false;

                if (s == "1")
                    retValue = true;
                if (s == "0")
                    retValue = false;

                if (s == "-1") // spec. per valori QBool
                    retValue = null;
                if (s == "2")
                    retValue = null;
            }

            return retValue;
        }

        /// <summary>
        /// Returns the attribute parsed as Int32, or defaultValue when the node is null or the
        /// attribute is missing or empty.
        /// </summary>
        public static Int32 GetXMLInt(XmlNode node, String attributeName, Int32 defaultValue)
        {
            Int32 retValue = defaultValue;

            if (node == null)
                return retValue;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            if (s != null && s.Length > 0)
            {
                // Convert.ToInt32 throws FormatException on text such as 1.5 or abc instead of
                // returning defaultValue, and OverflowException beyond the Int32 range.
                retValue = Convert.ToInt32(s);
            }

            return retValue;
        }

        public static double GetXMLDouble(XmlNode node, String attributeName, double defaultValue)
        {
            double retValue = defaultValue;

            if (node == null)
                return retValue;

            // A fresh NumberFormatInfo with '.' as the decimal separator makes 0.5 parse as 0.5
            // even where the current culture uses a comma.
            NumberFormatInfo dblFormatProvider = new NumberFormatInfo();
            dblFormatProvider.NumberDecimalSeparator = ".";
            dblFormatProvider.NumberGroupSeparator = String.Empty;
            dblFormatProvider.NumberGroupSizes = new Int32[] { 3 };
            dblFormatProvider.NumberDecimalDigits = 1;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            if (s != null && s.Length > 0)
            {
                retValue = Convert.ToDouble(s, dblFormatProvider);
            }

            return retValue;
        }

        public static Int32 GetXMLStr(XmlNode node, String attributeName, ref String str)
        {
            if (node == null)
                return 0;

            String s = String.Empty;
            s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            // A missing attribute clears str and returns 0. A present but empty attribute also
            // returns 0, with str set to the empty text, so the return value alone cannot tell the
            // two apart. A null node returns 0 and leaves str unchanged.
            if (s == null)
            {
                str = String.Empty;
                return 0;
            }

            str = s;

            return str.Length;
        }

        public static DebugDevType GetXMLDebugDevType(XmlNode node, String attributeName, DebugDevType defaultValue)
        {
            DebugDevType retValue = defaultValue;

            if (node == null)
                return retValue;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            if (s != null && s.Length > 0)
            {
                // Only these exact upper-case texts are recognised; anything else keeps
                // defaultValue.
                if (s == "INT")
                    retValue = DebugDevType.Int;
                if (s == "HEX")
                    retValue = DebugDevType.Hex;
                if (s == "FLOAT")
                    retValue = DebugDevType.Float;
                if (s == "ASCII")
                    retValue = DebugDevType.ASCII;
            }

            return retValue;
        }

        public static VersType GetXMLVersion(XmlNode node, String attributeName)
        {
            // Any part not present in the attribute keeps whatever new VersType() gave it.
            VersType retValue = new VersType();

            if (node == null)
                return retValue;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            if (s != null && s.Length > 0)
            {
                // Up to four dot-separated parts fill Major, Minor, Build and Revision in order,
                // so 2.1 sets only Major 2 and Minor 1, and a fifth part is ignored. A part that
                // is not an unsigned integer, such as x or -1, makes Convert.ToUInt32 throw.
                String[] versList = s.Split('.');

                if (versList != null)
                {
                    if (versList.Length > 0)
                        retValue.Major = Convert.ToUInt32(versList[0]);

                    if (versList.Length > 1)
                        retValue.Minor = Convert.ToUInt32(versList[1]);

                    if (versList.Length > 2)
                        retValue.Build = Convert.ToUInt32(versList[2]);

                    if (versList.Length > 3)
                        retValue.Revision = Convert.ToUInt32(versList[3]);
                }
            }         

            return retValue;
        }

        /// <summary>
        /// Parses a comma-separated attribute into a new Int32 array and returns its length. When
        /// the node is null or the attribute is missing or empty, ppArray is left as passed in and
        /// 0 is returned.
        /// </summary>
        public static Int32 GetXMLIntArray(XmlNode node, String attributeName, ref Int32[] ppArray)
        {
            Int32 retLen = 0;

            if (node == null)
                return retLen;

            NumberFormatInfo dblFormatProvider = new NumberFormatInfo();
            dblFormatProvider.NumberDecimalSeparator = ".";
            dblFormatProvider.NumberGroupSeparator = String.Empty;
            dblFormatProvider.NumberGroupSizes = new Int32[] { 3 };
            dblFormatProvider.NumberDecimalDigits = 1;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            if (s != null && s.Length > 0)
            {
                String[] numList = s.Split(',');

                retLen = numList.Length;
                if (numList != null && retLen > 0)
                {
                    ppArray = new Int32[retLen];

                    for (Int32 i = 0; i < retLen; i++)
                    {
                        Int32 val = (Int32)Convert.ToDouble(numList[i], dblFormatProvider);
                        ppArray[i] = val;
                    }
                }
            }

            return retLen;
        }

        /// <summary>
        /// Works like GetXMLIntArray but keeps the fractional part: 0.5,2 gives 0.5 and 2.0.
        /// </summary>
        public static Int32 GetXMLDoubleArray(XmlNode node, String attributeName, ref double[] ppArray)
        {
            Int32 retLen = 0;

            if (node == null)
                return retLen;

            NumberFormatInfo dblFormatProvider = new NumberFormatInfo();
            dblFormatProvider.NumberDecimalSeparator = ".";
            dblFormatProvider.NumberGroupSeparator = String.Empty;
            dblFormatProvider.NumberGroupSizes = new Int32[] { 3 };
            dblFormatProvider.NumberDecimalDigits = 2;

            String s = node.Attributes[attributeName] != null ? node.Attributes[attributeName].InnerText : null;
            if (s != null && s.Length > 0)
            {
                String[] numList = s.Split(',');

                retLen = numList.Length;
                if (numList != null && retLen > 0)
                {
                    ppArray = new double[retLen];

                    for (Int32 i = 0; i < retLen; i++)
                    {
                        double val = Convert.ToDouble(numList[i], dblFormatProvider);
                        ppArray[i] = val;
                    }
                }
            }

            return retLen;
        }

        /// <summary>
        /// Replaces the contents of item_list with one ComboItem per child element of the node that
        /// nodestr selects. A null doc leaves the list untouched, but once doc is present the list
        /// is cleared before the lookup, so a selector that matches nothing leaves it empty.
        /// </summary>
        public static void ReadComboItemList(XmlDocument doc, String nodestr, List<ComboItem> item_list)
        {
            if (doc == null)
                return;

            item_list.Clear();

            // SelectSingleNode evaluates nodestr as an XPath relative to the root element and
            // returns the first match.
            XmlNode parent = doc.DocumentElement.SelectSingleNode(nodestr);
            if (parent == null)
                return;

            foreach (XmlNode node in parent.ChildNodes)
            {
                // Comment, text and whitespace children are skipped, so only elements become
                // items.
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                ComboItem item = new ComboItem();
                
                String s = node.Attributes[@"String"] != null ? node.Attributes[@"String"].InnerText : null;
                // Without a String attribute, label keeps whatever new ComboItem() gave it; a
                // missing Tag reads as 0.
                if(s != null)
                    item.label = s;

                item.tag = GetXMLInt(node, @"Tag", 0);

                item_list.Add(item);
            }

        }
        #endregion

        /// <summary>
        /// Riempie la lista LibraryElemInfo[] con i nodi di nome "nodestr". Gli elementi che eccedono la dimensione della lista vengono ignorati.
        /// </summary>
        public static void ReadLibraryElementVect(XmlNode parent, String nodestr, LibraryElemInfo[] list)
        {
            if (parent == null)
                return;

            if (list == null)
                return;

            Int32 count = 0;

            // Nodes are matched by exact name and written to list in order from index 0. count
            // keeps rising past list.Length without writing, and slots after the last match keep
            // their previous contents.
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.Name == nodestr)
                {
                    if (count < list.Length)
                    {
                        // Each filled slot gets a fresh LibraryElemInfo instead of updating the
                        // old one, and any missing Type, Index or Ch attribute reads as 0.
                        list[count] = new LibraryElemInfo();

                        list[count].IDtype = XMLUtility.GetXMLInt(node, @"Type", 0);
                        list[count].idx = XMLUtility.GetXMLInt(node, @"Index", 0);
                        list[count].ch = XMLUtility.GetXMLInt(node, @"Ch", 0);
                    }

                    count++;
                }

            }
        }

    }
}
