/*
 * Reads, builds and writes device family XML. Family is the root: it loads a deviceFamily element
 * into a FamilyDescriptionList and a FamilyCoreList, and each FamilyCore holds one FamilyXref and
 * a FamilySymbolRefList whose entries hold FamilyChoice items with FamilyXcp connection points.
 * Each of Family, FamilyDescription, FamilyXref, FamilyXcp, FamilyChoice, FamilySymbolRef and
 * FamilyCore has an XmlNode constructor for reading, and a ToXml method writes the objects into a
 * new XmlDocument. The list classes pair a List with a Hashtable keyed by lowercase name, and
 * their Add and Remove keep those stored positions in step. A compound family writes one core
 * element per core, while other types hold a single core whose xref and symbolRef children sit
 * directly under deviceFamily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace BRISATIX.ECAD.DAL.FileAccess
{
    /// <summary>
    /// Type decides whether CoreList holds several named cores or one core with an empty name, and
    /// both Load and ToXml branch on that.
    /// </summary>
    public class Family
    {
        //--------------------------------------------------------------------------------//
        //				Parameters		                                                  //
        //--------------------------------------------------------------------------------//
        public string Name;
        public FamilyType Type;
        public string Version;
        public FamilyDescriptionList DescList;
        public FamilyCoreList CoreList;

        //--------------------------------------------------------------------------------//
        //				Methods			                                                  //
        //--------------------------------------------------------------------------------//
        public Family(FamilyType type)
        {
            Type = type;
            Version = "4.0";

            DescList = new FamilyDescriptionList();
            CoreList = new FamilyCoreList();

            // Non-compound families get one core with an empty name up front because ToXml reads
            // CoreList[0] for them; a compound family starts with no cores. Name is left unset
            // here.
            if (Type != FamilyType.Compound)
            {
                CoreList.Add(new FamilyCore(String.Empty));
            }
        }

        /// <summary>
        /// XmlDocument.Load throws on a missing file or malformed XML before Load runs on the root
        /// element.
        /// </summary>
        public Family(string filename)
        {
            var doc = new XmlDocument();
            doc.Load(filename);

            Load(doc.DocumentElement);
        }

        /// <summary>
        /// Load searches from the owner document's root, so passing any node of a document that
        /// contains a deviceFamily element reads the first such element rather than necessarily
        /// this node.
        /// </summary>
        public Family(XmlNode node)
        {
            Load(node);
        }

        /// <summary>
        /// Builds a non-compound deviceFamily element from the database rows for a parent device,
        /// in the flattened layout that Load reads as one unnamed core. Returns null when no row
        /// remains after filtering, and also when any step throws, after ErrorLog.ShowError has
        /// reported the exception.
        /// </summary>
        public static XmlNode BuildNodeFromParentDevID(int parentdevid)
        {
            try
            {
                XmlNode device = null;
                DataTable dt = new DataTable();

                dt = Utility.s_db.GetSymbolFromParentDevice(parentdevid);
                // The extra CPs column carries each symbol's connection point names joined with
                // semicolons; it is filled in the next loop and split again when xcp elements are
                // written.
                dt.Columns.Add("CPs", System.Type.GetType("System.String"));

                // Walks backwards so RemoveAt does not shift a row that has not been checked yet;
                // only rows whose drawingmode is exactly "Schematic Mode" stay.
                for (int i = dt.Rows.Count - 1; i >= 0; i--)
                {
                    if (dt.Rows[i]["drawingmode"].ToString() != "Schematic Mode")
                        dt.Rows.RemoveAt(i);
                }

                foreach (DataRow dr in dt.Rows)
                {
                    DataTable dtcp = Utility.s_db.GetSymbolCP(int.Parse(dr["id"].ToString()));
                    string value = string.Empty;

                    // Joins names with ';' and no trailing separator, so names 1, 2 and 3 give
                    // "1;2;3". A symbol with no connection points gets an empty string, which
                    // Split later turns into one xcp element with an empty name.
                    for (int i = 0; i < dtcp.Rows.Count; i++)
                    {
                        if (i != dtcp.Rows.Count - 1)
                        {
                            value = value + dtcp.Rows[i]["name"].ToString() + ";";
                        }
                        else
                        {
                            value += dtcp.Rows[i]["name"].ToString();
                        }
                    }

                    dr["CPs"] = value.Trim();
                }

                if (dt != null && dt.Rows.Count > 0 && dt.Columns.Count > 0)
                {
                    XmlDocument xmldoc = new XmlDocument();
                    XmlElement elem = xmldoc.CreateElement("deviceFamily");

                    XmlAttribute attr1 = xmldoc.CreateAttribute("name");
                    attr1.Value = string.Empty;
                    elem.Attributes.Append(attr1);

                    XmlAttribute attr2 = xmldoc.CreateAttribute("version");
                    attr2.Value = "4.0";
                    elem.Attributes.Append(attr2);

                    XmlAttribute attr3 = xmldoc.CreateAttribute("type");

                    // The family type comes from the first remaining row only: a type containing
                    // "terminal" or "plug" makes the whole family "terminal/pin-plug", and
                    // anything else keeps "std".
                    string devFamilyType = "std";

                    if (dt.Rows[0]["type"].ToString().IndexOf("terminal") > -1 ||
                        dt.Rows[0]["type"].ToString().IndexOf("plug") > -1 ||
                        dt.Rows[0]["type"].ToString().IndexOf("pin-plug") > -1 ||
                        dt.Rows[0]["type"].ToString() == "terminal/pin-plug")
                    {
                        devFamilyType = "terminal/pin-plug";
                    }

                    attr3.Value = devFamilyType;
                    elem.Attributes.Append(attr3);

                    // Six fixed desc entries with orders 1 to 6 and empty values and phrase ids
                    // are written, so a FamilyDescriptionList read from this node has exactly
                    // those names and orders.
                    XmlElement descsElem = xmldoc.CreateElement("descs");

                    XmlElement descElem1 = xmldoc.CreateElement("desc");
                    XmlAttribute newattr0 = xmldoc.CreateAttribute("order");
                    newattr0.Value = "1";
                    descElem1.Attributes.Append(newattr0);
                    XmlAttribute newattr1 = xmldoc.CreateAttribute("name");
                    newattr1.Value = "Description_001";
                    descElem1.Attributes.Append(newattr1);
                    XmlAttribute newattr2 = xmldoc.CreateAttribute("phraseid");
                    newattr2.Value = "";
                    descElem1.Attributes.Append(newattr2);
                    descElem1.InnerText = string.Empty;
                    descsElem.AppendChild(descElem1);

                    XmlElement descElem2 = xmldoc.CreateElement("desc");
                    XmlAttribute newattr3 = xmldoc.CreateAttribute("order");
                    newattr3.Value = "2";
                    descElem2.Attributes.Append(newattr3);
                    XmlAttribute newattr4 = xmldoc.CreateAttribute("name");
                    newattr4.Value = "Description_002";
                    descElem2.Attributes.Append(newattr4);
                    XmlAttribute newattr5 = xmldoc.CreateAttribute("phraseid");
                    newattr5.Value = "";
                    descElem2.Attributes.Append(newattr5);
                    descElem2.InnerText = string.Empty;
                    descsElem.AppendChild(descElem2);

                    XmlElement descElem3 = xmldoc.CreateElement("desc");
                    XmlAttribute newattr6 = xmldoc.CreateAttribute("order");
                    newattr6.Value = "3";
                    descElem3.Attributes.Append(newattr6);
                    XmlAttribute newattr7 = xmldoc.CreateAttribute("name");
                    newattr7.Value = "Description_003";
                    descElem3.Attributes.Append(newattr7);
                    XmlAttribute newattr8 = xmldoc.CreateAttribute("phraseid");
                    newattr8.Value = "";
                    descElem3.Attributes.Append(newattr8);
                    descElem3.InnerText = string.Empty;
                    descsElem.AppendChild(descElem3);

                    XmlElement descElem4 = xmldoc.CreateElement("desc");
                    XmlAttribute newattr9 = xmldoc.CreateAttribute("order");
                    newattr9.Value = "4";
                    descElem4.Attributes.Append(newattr9);
                    XmlAttribute newattr10 = xmldoc.CreateAttribute("name");
                    newattr10.Value = "PartNumber";
                    descElem4.Attributes.Append(newattr10);
                    XmlAttribute newattr11 = xmldoc.CreateAttribute("phraseid");
                    newattr11.Value = "";
                    descElem4.Attributes.Append(newattr11);
                    descElem4.InnerText = string.Empty;
                    descsElem.AppendChild(descElem4);

                    XmlElement descElem5 = xmldoc.CreateElement("desc");
                    XmlAttribute newattr12 = xmldoc.CreateAttribute("order");
                    newattr12.Value = "5";
                    descElem5.Attributes.Append(newattr12);
                    XmlAttribute newattr13 = xmldoc.CreateAttribute("name");
                    newattr13.Value = "Gauge";
                    descElem5.Attributes.Append(newattr13);
                    XmlAttribute newattr14 = xmldoc.CreateAttribute("phraseid");
                    newattr14.Value = "";
                    descElem5.Attributes.Append(newattr14);
                    descElem5.InnerText = string.Empty;
                    descsElem.AppendChild(descElem5);

                    XmlElement descElem6 = xmldoc.CreateElement("desc");
                    XmlAttribute newattr15 = xmldoc.CreateAttribute("order");
                    newattr15.Value = "6";
                    descElem6.Attributes.Append(newattr15);
                    XmlAttribute newattr16 = xmldoc.CreateAttribute("name");
                    newattr16.Value = "CableType";
                    descElem6.Attributes.Append(newattr16);
                    XmlAttribute newattr17 = xmldoc.CreateAttribute("phraseid");
                    newattr17.Value = "";
                    descElem6.Attributes.Append(newattr17);
                    descElem6.InnerText = string.Empty;
                    descsElem.AppendChild(descElem6);

                    elem.AppendChild(descsElem);

                    // An xref with abs "false" and ip "0 0"; FamilyXref reads that as relative at
                    // the origin and marks its position undefined.
                    XmlElement xrefElement = xmldoc.CreateElement("xref");
                    XmlAttribute newxattr = xmldoc.CreateAttribute("name");
                    newxattr.Value = string.Empty;
                    xrefElement.Attributes.Append(newxattr);
                    XmlAttribute newxattr2 = xmldoc.CreateAttribute("symbolName");
                    newxattr2.Value = string.Empty;
                    xrefElement.Attributes.Append(newxattr2);
                    XmlAttribute newxattr3 = xmldoc.CreateAttribute("abs");
                    newxattr3.Value = "false";
                    xrefElement.Attributes.Append(newxattr3);
                    XmlAttribute newxattr4 = xmldoc.CreateAttribute("ip");
                    newxattr4.Value = "0 0";
                    xrefElement.Attributes.Append(newxattr4);
                    elem.AppendChild(xrefElement);

                    // One symbolRef per row, in row order. For "std" the first row is named
                    // "Parent" and later rows "Child.1", "Child.2" and so on by row index;
                    // otherwise rows are named "Terminal/Pin 1", "Terminal/Pin 2", counting from
                    // one.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        XmlElement roleElement = xmldoc.CreateElement("symbolRef");
                        XmlAttribute newattr18 = xmldoc.CreateAttribute("name");
                        string roleName = string.Empty;

                        if (devFamilyType == "std")
                        {
                            if (i == 0)
                            {
                                roleName = "Parent";
                            }
                            else
                            {
                                roleName = "Child." + i.ToString();
                            }
                        }
                        else
                        {
                            roleName = "Terminal/Pin " + Convert.ToString(i + 1);
                        }

                        newattr18.Value = roleName;
                        roleElement.Attributes.Append(newattr18);
                        elem.AppendChild(roleElement);

                        XmlElement choiceElement = xmldoc.CreateElement("choice");
                        XmlAttribute newattr19 = xmldoc.CreateAttribute("name");
                        // Each role gets a single choice named role + ".alt.1", such as
                        // "Child.2.alt.1", which is the form GetRoleDesc splits on.
                        string choiceName = roleName + ".alt." + 1;
                        newattr19.Value = choiceName;
                        choiceElement.Attributes.Append(newattr19);
                        XmlAttribute newattr20 = xmldoc.CreateAttribute("symbolName");
                        newattr20.Value = dt.Rows[i]["name"].ToString();
                        choiceElement.Attributes.Append(newattr20);
                        XmlAttribute newattr21 = xmldoc.CreateAttribute("number");
                        newattr21.Value = dt.Rows[i]["TerminalNo"].ToString();
                        choiceElement.Attributes.Append(newattr21);
                        roleElement.AppendChild(choiceElement);

                        string[] cpstr = dt.Rows[i]["CPs"].ToString().Split(';');

                        for (int j = 0; j < cpstr.Length; j++)
                        {
                            XmlElement cpElement = xmldoc.CreateElement("xcp");
                            XmlAttribute newattr22 = xmldoc.CreateAttribute("name");
                            newattr22.Value = cpstr[j].ToString();
                            cpElement.Attributes.Append(newattr22);
                            XmlAttribute newattr23 = xmldoc.CreateAttribute("potgrp");
                            newattr23.Value = "";
                            cpElement.Attributes.Append(newattr23);

                            choiceElement.AppendChild(cpElement);
                        }
                    }
                    // elem was created by xmldoc but never attached to it, so its markup is
                    // reloaded to make it the document element before the select can find it.
                    xmldoc.LoadXml(elem.OuterXml);
                    device = xmldoc.SelectSingleNode("//deviceFamily");
                    xmldoc = null;
                }

                return device;
            }
            catch (Exception ex)
            {
                ErrorLog.ShowError(ex, 0);
                return null;
            }
        }

        /// <summary>
        /// Resolves a choice name back to its symbolRef's desc. For role "Child.1.alt.1",
        /// LastIndexOf finds ".alt." at 7, term becomes "Child.1", and that entry of the named core
        /// is read. Core and symbolRef names match ignoring case. Returns null when the core or
        /// symbolRef is absent, or when ".alt." is missing or starts the string.
        /// </summary>
        public string GetRoleDesc(string coreName, string role)
        {
            FamilyCore core = CoreList[coreName];
            if (core == null)
            {
                return null;
            }

            int pos = role.LastIndexOf(".alt.", StringComparison.OrdinalIgnoreCase);
            if (pos <= 0)
            {
                return null;
            }

            var term = role.Substring(0, pos);
            var symbolRef = core.SymbolRefs[term];
            if (symbolRef == null)
            {
                return null;
            }

            return symbolRef.Desc;
        }

        /// <summary>
        /// The XPath starts with "//", so the search runs from the document root, not from node,
        /// and the first deviceFamily anywhere in the document replaces node when one exists. The
        /// name, type and version attributes must all be present, because .Value is read directly
        /// on each selected attribute.
        /// </summary>
        private void Load(XmlNode node)
        {
            if (node.SelectSingleNode("//deviceFamily") != null)
            {
                node = node.SelectSingleNode("//deviceFamily");
            }

            Name = node.SelectSingleNode("@name").Value;
            // Setting TypeName sets Type, which has to happen before the compound check below;
            // unknown type strings fall back to Standard.
            TypeName = node.SelectSingleNode("@type").Value;
            Version = node.SelectSingleNode("@version").Value;

            DescList = new FamilyDescriptionList(node.SelectSingleNode("descs"));

            // Compound families read every child core element. Other types pass the deviceFamily
            // node itself, whose xref and symbolRef children form one core with an empty name.
            CoreList = new FamilyCoreList();
            if (Type == FamilyType.Compound)
            {
                foreach (XmlNode coreNode in node.SelectNodes("core"))
                {
                    CoreList.Add(new FamilyCore(coreNode));
                }
            }
            else
            {
                CoreList.Add(new FamilyCore(node));
            }
        }

        //--------------------------------------------------------------------------------//
        //				Properties		                                                  //
        //--------------------------------------------------------------------------------//
        public string TypeName
        {
            // Maps Type to the string written in the type attribute. The setter is its inverse,
            // and any other string, including a different case such as "Cable", becomes Standard
            // and so reads back as "std".
            get
            {
                switch (Type)
                {
                    case FamilyType.Standard: return "std";
                    case FamilyType.Cable: return "cable";
                    case FamilyType.TerminalOrPinPlug: return "terminal/pin-plug";
                    case FamilyType.Compound: return "compound";
                    default: return "std";
                }
            }
            set
            {
                switch (value)
                {
                    case "std":
                        Type = FamilyType.Standard;
                        break;
                    case "cable":
                        Type = FamilyType.Cable;
                        break;
                    case "terminal/pin-plug":
                        Type = FamilyType.TerminalOrPinPlug;
                        break;
                    case "compound":
                        Type = FamilyType.Compound;
                        break;
                    default:
                        Type = FamilyType.Standard;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new document from a template root whose three attributes are then filled,
        /// followed by descs and the core content. Writing a core sorts its symbolRefs by role, so
        /// the in-memory order changes as a side effect.
        /// </summary>
        public XmlDocument ToXml()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<deviceFamily name=\"\" type=\"\" version=\"\" />");
            doc.SelectSingleNode("//deviceFamily/@name").Value = Name;
            doc.SelectSingleNode("//deviceFamily/@type").Value = TypeName;
            doc.SelectSingleNode("//deviceFamily/@version").Value = Version;

            doc.DocumentElement.AppendChild(DescList.ToXml(doc));
            if (Type == FamilyType.Compound)
            {
                foreach (FamilyCore core in CoreList)
                {
                    doc.DocumentElement.AppendChild(core.ToXml(doc));
                }
            }
            else
            {
                // The core element is built only to borrow its children and is never attached
                // itself; a non-compound family needs at least one core here.
                XmlNodeList coreSubNodes = CoreList[0].ToXml(doc).ChildNodes;

                // AppendChild moves each child out of the core element, so the live ChildNodes
                // list shrinks by one each pass and index 0 is always the next child; the loop
                // ends when the core element is empty.
                while (coreSubNodes.Count > 0)
                {
                    XmlNode coreSubNode = coreSubNodes[0];
                    doc.DocumentElement.AppendChild(coreSubNode);
                }
            }

            return doc;
        }

        /// <summary>
        /// Writes the output of ToXml to path, so saving also reorders symbolRefs the way ToXml
        /// does.
        /// </summary>
        public void Save(string path)
        {
            ToXml().Save(path);
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Description Class		                                               //
    //-------------------------------------------------------------------------------------//
    public class FamilyDescription
    {
        /// <summary>
        /// Order is the key of FamilyDescriptionList's order indexer, so two descriptions in one
        /// list must not share an order, nor a name ignoring case.
        /// </summary>
        public int Order;
        public string Name;
        public string Value;
        public string PhraseId;

        public FamilyDescription(int order, string name, string phraseid, string value)
        {
            Order = order;
            Name = name;
            PhraseId = phraseid;
            Value = value;

            ConvertOldDescription();
        }

        /// <summary>
        /// Requires order and name attributes and an integer order. A missing phraseid is added to
        /// the source node with an empty value, so reading also changes the input XML. Value is the
        /// node's inner text.
        /// </summary>
        public FamilyDescription(XmlNode node)
        {
            Order = Convert.ToInt32(node.Attributes["order"].Value);
            Name = node.Attributes["name"].Value;

            if (node.Attributes.GetNamedItem("phraseid") == null == true)
            {
                XmlAttribute newattr1 = node.OwnerDocument.CreateAttribute("phraseid");
                newattr1.Value = string.Empty;
                node.Attributes.Append(newattr1);
            }

            PhraseId = node.Attributes["phraseid"].Value;
            Value = node.InnerText;

            ConvertOldDescription();
        }

        /// <summary>
        /// Removes the CDATA start and end markers wherever they occur in Value, so
        /// "&lt;![CDATA[Motor]]&gt;" becomes "Motor"; a null Value is left alone. Both constructors
        /// call it, so values set through them have those markers removed.
        /// </summary>
        public void ConvertOldDescription()
        {
            if (Value != null)
            {
                if (Value.IndexOf("<![CDATA[") > -1) Value = Value.Replace("<![CDATA[", String.Empty);
            }

            if (Value != null)
            {
                if (Value.IndexOf("]]>") > -1) Value = Value.Replace("]]>", String.Empty);
            }
        }

        /// <summary>
        /// Value goes in as inner text, so XmlElement escapes it rather than wrapping it in CDATA.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement descEle = doc.CreateElement("desc");
            XmlAttribute descAttrOrder = doc.CreateAttribute("order");
            descAttrOrder.Value = Order.ToString();
            descEle.Attributes.Append(descAttrOrder);
            XmlAttribute descAttrName = doc.CreateAttribute("name");
            descAttrName.Value = Name;
            descEle.Attributes.Append(descAttrName);
            XmlAttribute descAttrPhrase = doc.CreateAttribute("phraseid");
            descAttrPhrase.Value = PhraseId;
            descEle.Attributes.Append(descAttrPhrase);
            descEle.InnerText = Value;
            return descEle;
        }
    }

    /// <summary>
    /// Keeps descriptions in insertion order in objList, while sortList maps each Order value to
    /// its position and indexList maps each lowercase name to its position.
    /// </summary>
    public class FamilyDescriptionList : System.Collections.IEnumerable
    {
        private List<FamilyDescription> objList;
        private System.Collections.SortedList sortList;

        //used for indexing by name
        private Hashtable indexList;

        public FamilyDescriptionList()
        {
            objList = new List<FamilyDescription>();
            sortList = new System.Collections.SortedList();
            indexList = new Hashtable();
        }

        public FamilyDescriptionList(XmlNode node) : this()
        {
            //add each description node to the list
            foreach (XmlNode descNode in node.ChildNodes)
            {
                Add(new FamilyDescription(descNode));
            }
        }

        /// <summary>
        /// SortedList.Add and Hashtable.Add throw ArgumentException on an existing key, so a
        /// description whose order or name, ignoring case, is already present cannot be added.
        /// </summary>
        public void Add(FamilyDescription desc)
        {
            this.objList.Add(desc);

            //add this description's order and index to the sort list
            sortList.Add(desc.Order, objList.Count - 1);

            //add this description's name to the index list so it can be used for lookups
            indexList.Add(desc.Name.ToLower(), objList.Count - 1);
        }

        /// <summary>
        /// The stored positions are renumbered after a removal, so both indexes stay in step with
        /// the list.
        /// </summary>
        public void Remove(FamilyDescription desc)
        {
            this.objList.Remove(desc);
            sortList.Remove(desc.Order);
            indexList.Remove(desc.Name.ToLower());
            for (int i = 0; i < objList.Count; i++)
            {
                sortList[objList[i].Order] = i;
                indexList[objList[i].Name.ToLower()] = i;
            }
        }

        public void RemoveAll()
        {
            this.objList.Clear();
            sortList.Clear();
            indexList.Clear();
        }

        //indexed by order
        public FamilyDescription this[int order]
        {
            // The argument is an Order value, not a position: this[3] is the description with
            // order 3 wherever it sits. An absent order gives null from sortList, and unboxing
            // that throws instead of returning null.
            get { return this.objList[(int)sortList[order]]; }
        }

        public FamilyDescription this[string name]
        {
            get
            {
                try
                {
                    // An unknown name returns null from the Hashtable; unboxing it throws, and the
                    // catch turns that into a null result.
                    return this.objList[(int)indexList[name.ToLower()]];
                }
                catch
                {
                    return null;
                }
            }
        }

        public int Count
        {
            get { return this.objList.Count; }
        }

        /// <summary>
        /// Enumeration follows insertion order, not Order, so ToXml writes desc elements in the
        /// order they were added.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return objList.GetEnumerator();
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement descsEle = doc.CreateElement("descs");
            foreach (FamilyDescription desc in this)
            {
                descsEle.AppendChild(desc.ToXml(doc));
            }
            return descsEle;
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Xref Class				                                               //
    //-------------------------------------------------------------------------------------//
    public class FamilyXref
    {
        public string Name;
        public string SymbolName;
        public bool Abs;
        /// <summary>
        /// When isPostionDefined is false, ip is written as a single space and X and Y are ignored.
        /// </summary>
        public bool isPostionDefined;
        public double X;
        public double Y;

        /// <summary>
        /// X and Y keep their default of 0 unless ispostiondefined is true.
        /// </summary>
        public FamilyXref(string name, string symbolname, bool abs, bool ispostiondefined, double x, double y)
        {
            Name = name;
            SymbolName = symbolname;
            Abs = abs;
            isPostionDefined = ispostiondefined;
            if (isPostionDefined)
            {
                X = x;
                Y = y;
            }
        }

        public FamilyXref(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            SymbolName = node.Attributes["symbolName"].Value;

            // bool value must be set to lower case
            if (node.Attributes["abs"].Value == "true")
            {
                Abs = true;
            }
            else
            {
                Abs = false;
            }

            string[] xyPoints = node.Attributes["ip"].Value.Split(' ');
            isPostionDefined = !(xyPoints[0] == String.Empty && xyPoints[1] == String.Empty);

            if (isPostionDefined)
            {
                X = xyPoints[0] == String.Empty ? 0 : Convert.ToDouble(xyPoints[0]);
                Y = xyPoints[1] == String.Empty ? 0 : Convert.ToDouble(xyPoints[1]);
                // Only relative positions are cleared at the origin: "0 0" with abs "false" ends
                // undefined, while the same ip with abs "true" stays defined at (0,0). The 0.00001
                // tolerance treats tiny values as zero.
                if (!Abs)
                {
                    if (Math.Abs(X) < 0.00001 && Math.Abs(Y) < 0.00001)
                    {
                        //refrelative and the pin location is (0,0) then it's not useful, no need to set
                        isPostionDefined = false;
                    }
                }
            }
        }

        /// <summary>
        /// Formats each coordinate with two decimals, then trims trailing zeros and a trailing
        /// point: 1.50 gives "1.5", 10 goes "10.00", "10.0", "10." to "10", and 0.25 stays "0.25".
        /// The Length &gt; 1 guard keeps at least one character, so 0 ends as "0". The single space
        /// returned when undefined is what the reader maps back to undefined.
        /// </summary>
        public string XYToString()
        {
            if (!isPostionDefined)
            {
                return " ";
            }

            string x = X.ToString("F2"); //fixed decimal
            while (x.Length > 1 && (x.EndsWith("0") && x.Contains(".") || x.EndsWith(".")))
            {
                x = x.Substring(0, x.Length - 1);
            }

            string y = Y.ToString("F2"); //fixed decimal
            while (y.Length > 1 && (y.EndsWith("0") && y.Contains(".") || y.EndsWith(".")))
            {
                y = y.Substring(0, y.Length - 1);
            }

            return x + " " + y;
        }

        /// <summary>
        /// abs is written as lower-case "true" or "false", matching the exact comparison in the
        /// XmlNode constructor, so a written xref reads back with the same Abs.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement xref = doc.CreateElement("xref");
            XmlAttribute namexref = doc.CreateAttribute("name");
            namexref.Value = Name;
            xref.Attributes.Append(namexref);
            XmlAttribute namexref1 = doc.CreateAttribute("symbolName");
            namexref1.Value = SymbolName;
            xref.Attributes.Append(namexref1);
            XmlAttribute namexref2 = doc.CreateAttribute("abs");
            namexref2.Value = Abs.ToString().ToLower();
            xref.Attributes.Append(namexref2);
            XmlAttribute namexref3 = doc.CreateAttribute("ip");
            namexref3.Value = XYToString();
            xref.Attributes.Append(namexref3);

            return xref;
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Device Family Symbol Reference - Connection Point		                       //
    //-------------------------------------------------------------------------------------//
    public class FamilyXcp
    {
        public string Name;
        public string PotentialGroup;

        public FamilyXcp(string name, string potgrp)
        {
            Name = name;
            PotentialGroup = potgrp;
        }

        /// <summary>
        /// Both name and potgrp attributes must exist; a missing one throws when .Value is read.
        /// </summary>
        public FamilyXcp(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            PotentialGroup = node.Attributes["potgrp"].Value;
        }

        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement xCp = doc.CreateElement("xcp");
            XmlAttribute namexcp = doc.CreateAttribute("name");
            namexcp.Value = Name;
            xCp.Attributes.Append(namexcp);
            XmlAttribute namexcp1 = doc.CreateAttribute("potgrp");
            namexcp1.Value = PotentialGroup;
            xCp.Attributes.Append(namexcp1);

            return xCp;
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Symbol Reference Choice Class	                                       //
    //-------------------------------------------------------------------------------------//
    public class FamilyChoice
    {
        public string Name;
        public string SymbolName;
        public string TerminalNumber;

        /// <summary>
        /// Connection points in document order; GetCptext and ToXml both follow this order.
        /// </summary>
        public List<FamilyXcp> CPs;

        public FamilyChoice(string name, string symbolname, string terminalnumber)
        {
            Name = name;
            SymbolName = symbolname;
            TerminalNumber = terminalnumber;
            CPs = new List<FamilyXcp>();
        }

        /// <summary>
        /// Every child node is read as an xcp, so each child must carry name and potgrp attributes.
        /// </summary>
        public FamilyChoice(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            SymbolName = node.Attributes["symbolName"].Value;
            TerminalNumber = node.Attributes["number"].Value;
            CPs = new List<FamilyXcp>();

            //add each connection point to the list
            foreach (XmlNode cp in node.ChildNodes)
            {
                CPs.Add(new FamilyXcp(cp));
            }
        }

        /// <summary>
        /// Joins connection point names with ';', so names 1, 2 and 3 give "1;2;3", the same format
        /// BuildNodeFromParentDevID puts in its CPs column. No points gives an empty string.
        /// </summary>
        public string GetCptext()
        {
            string strcpsnames = string.Empty;

            foreach (FamilyXcp cp in CPs)
            {
                if (strcpsnames == string.Empty)
                {
                    strcpsnames = cp.Name;
                }
                else
                {
                    strcpsnames += ';' + cp.Name;
                }
            }

            return strcpsnames;
        }

        /// <summary>
        /// The terminal number is written under the attribute name "number", the same name the
        /// XmlNode constructor reads.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement choiceEle = doc.CreateElement("choice");
            XmlAttribute choiceAttrName = doc.CreateAttribute("name");
            choiceAttrName.Value = Name;
            choiceEle.Attributes.Append(choiceAttrName);
            XmlAttribute choiceAttrSymName = doc.CreateAttribute("symbolName");
            choiceAttrSymName.Value = SymbolName;
            choiceEle.Attributes.Append(choiceAttrSymName);
            XmlAttribute choiceAttrNum = doc.CreateAttribute("number");
            choiceAttrNum.Value = TerminalNumber;
            choiceEle.Attributes.Append(choiceAttrNum);

            foreach (FamilyXcp xcp in CPs)
            {
                choiceEle.AppendChild(xcp.ToXml(doc));
            }
            return choiceEle;
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Symbol Reference Choice List Class  	                                   //
    //-------------------------------------------------------------------------------------//
    public class FamilyChoiceList : System.Collections.IEnumerable
    {
        /// <summary>
        /// objList keeps insertion order, and indexList maps each lowercase choice name to its
        /// position there.
        /// </summary>
        private List<FamilyChoice> objList;

        //used for indexing by name
        private Hashtable indexList;

        public FamilyChoiceList()
        {
            objList = new List<FamilyChoice>();
            indexList = new Hashtable();
        }

        public FamilyChoiceList(XmlNode node) : this()
        {
            //add each choice node to the list
            foreach (XmlNode chNode in node.ChildNodes)
            {
                Add(new FamilyChoice(chNode));
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException when another choice already has the same name
        /// ignoring case.
        /// </summary>
        public void Add(FamilyChoice Choice)
        {
            this.objList.Add(Choice);

            //add this choice's name to the index list so it can be used for lookups
            indexList.Add(Choice.Name.ToLower(), objList.Count - 1);
        }

        /// <summary>
        /// After a removal every later item shifts down by one, so all remaining names are pointed
        /// at their new positions.
        /// </summary>
        public void Remove(FamilyChoice Choice)
        {
            this.objList.Remove(Choice);
            indexList.Remove(Choice.Name.ToLower());
            for (int i = 0; i < objList.Count; i++)
            {
                indexList[objList[i].Name.ToLower()] = i;
            }
        }

        public void RemoveAll()
        {
            this.objList.Clear();
            indexList.Clear();
        }

        public FamilyChoice this[int index]
        {
            // This indexer takes a plain position, unlike FamilyDescriptionList's order-based one,
            // and throws when the index is out of range.
            get { return this.objList[index]; }
        }

        public FamilyChoice this[string name]
        {
            get
            {
                try
                {
                    // Names match ignoring case; an unknown name ends in the catch and returns
                    // null.
                    return this.objList[(int)indexList[name.ToLower()]];
                }
                catch
                {
                    return null;
                }
            }
        }

        public int Count
        {
            get { return this.objList.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return objList.GetEnumerator();
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Symbol Reference Class		                                           //
    //-------------------------------------------------------------------------------------//
    public class FamilySymbolRef
    {
        public string Name;
        /// <summary>
        /// Defaults to empty so that ToXml has a value to write when no desc attribute was read.
        /// </summary>
        public string Desc = string.Empty;
        public FamilyChoiceList Choices;

        public FamilySymbolRef(string name)
        {
            Name = name;
            Choices = new FamilyChoiceList();
        }

        /// <summary>
        /// desc is optional and keeps the empty default when absent. Every child node becomes a
        /// FamilyChoice, so each child needs name, symbolName and number attributes.
        /// </summary>
        public FamilySymbolRef(XmlNode node)
        {
            Name = node.Attributes["name"].Value;
            if (node.Attributes["desc"] != null)
            {
                Desc = node.Attributes["desc"].Value;
            }

            Choices = new FamilyChoiceList();

            //add each choice node to the list
            foreach (XmlNode choiceNode in node.ChildNodes)
            {
                Choices.Add(new FamilyChoice(choiceNode));
            }
        }

        /// <summary>
        /// desc is written even when empty, so a symbolRef read without desc gains an empty desc
        /// attribute on save.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            XmlElement refEle = doc.CreateElement("symbolRef");
            XmlAttribute attr = doc.CreateAttribute("name");
            attr.Value = Name;
            refEle.Attributes.Append(attr);
            attr = doc.CreateAttribute("desc");
            attr.Value = Desc;
            refEle.Attributes.Append(attr);

            foreach (FamilyChoice choice in Choices)
            {
                refEle.AppendChild(choice.ToXml(doc));
            }
            return refEle;
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Symbol Reference List Class		                                       //
    //-------------------------------------------------------------------------------------//
    public class FamilySymbolRefList : System.Collections.IEnumerable
    {
        /// <summary>
        /// Pairs objList with a lowercase name index like the other lists; SortByRole is the
        /// operation here that reorders objList as a whole.
        /// </summary>
        private List<FamilySymbolRef> objList;

        //used for indexing by name
        private Hashtable indexList;

        public FamilySymbolRefList()
        {
            objList = new List<FamilySymbolRef>();
            indexList = new Hashtable();
        }

        public FamilySymbolRefList(XmlNode node) : this()
        {
            //add each symbol reference node to the list
            foreach (XmlNode symRefNode in node.ChildNodes)
            {
                Add(new FamilySymbolRef(symRefNode));
            }
        }

        /// <summary>
        /// A second symbolRef with the same name ignoring case makes Hashtable.Add throw
        /// ArgumentException.
        /// </summary>
        public void Add(FamilySymbolRef SymbolRef)
        {
            this.objList.Add(SymbolRef);

            //add this symbol reference's name to the index list so it can be used for lookups
            indexList.Add(SymbolRef.Name.ToLower(), objList.Count - 1);
        }

        public void Remove(FamilySymbolRef SymbolRef)
        {
            this.objList.Remove(SymbolRef);
            indexList.Remove(SymbolRef.Name.ToLower());
            for (int i = 0; i < objList.Count; i++)
            {
                indexList[objList[i].Name.ToLower()] = i;
            }
        }

        public void RemoveAll()
        {
            this.objList.Clear();
            indexList.Clear();
        }

        public FamilySymbolRef this[int index]
        {
            get { return this.objList[index]; }
        }

        public FamilySymbolRef this[string name]
        {
            get
            {
                try
                {
                    return this.objList[(int)indexList[name.ToLower()]];
                }
                catch
                {
                    return null;
                }
            }
        }

        public int Count
        {
            get { return this.objList.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return objList.GetEnumerator();
        }

        /// <summary>
        /// Sorts with sortByRole, which puts "Parent" first, and then re-points every name in
        /// indexList, because every position may have changed.
        /// </summary>
        public void SortByRole()
        {
            sortByRole sort = new sortByRole();
            objList.Sort(sort);

            //修改对应的indexList
            for (int i = 0; i < objList.Count; i++)
            {
                indexList[objList[i].Name.ToLower()] = i;
            }
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Symbol Reference Role Comparer Class		                                   //
    //-------------------------------------------------------------------------------------//
    public class sortByRole : IComparer<FamilySymbolRef>
    {
        /// <summary>
        /// Names equal ignoring case compare as 0, and a name of "parent" in any case sorts before
        /// all others. The rest are ordered by the lowercased strings that Utility.GetOrderStr
        /// returns for them, using string.CompareTo.
        /// </summary>
        int IComparer<FamilySymbolRef>.Compare(FamilySymbolRef x, FamilySymbolRef y)
        {
            if (x.Name.ToLower() == y.Name.ToLower())
                return 0;
            if (x.Name.ToLower() == "parent")
                return -1;
            if (y.Name.ToLower() == "parent")
                return 1;

            return Utility.GetOrderStr(x.Name).ToLower().CompareTo(Utility.GetOrderStr(y.Name).ToLower());
        }
    }

    /// <summary>
    /// A set of symbol references sharing one xref. In a compound family it is a named core
    /// element; otherwise it is read from the deviceFamily node itself with an empty name.
    /// </summary>
    public class FamilyCore
    {
        public string Name;
        public FamilyXref Xref;
        public FamilySymbolRefList SymbolRefs;

        public FamilyCore(string name)
        {
            Name = name;
            SymbolRefs = new FamilySymbolRefList();
        }

        public FamilyCore(XmlNode node)
        {
            // Only core elements supply a name attribute; any other node, such as deviceFamily in
            // a non-compound file, gives an empty name.
            if (node.Name == "core")
            {
                Name = node.Attributes["name"].Value;
            }
            else
            {
                Name = String.Empty;
            }

            // node needs an xref child, because SelectSingleNode returns null otherwise and the
            // FamilyXref constructor reads attributes from its argument.
            Xref = new FamilyXref(node.SelectSingleNode("xref"));
            SymbolRefs = new FamilySymbolRefList();

            //add each symbolRef node to the list
            foreach (XmlNode refNode in node.SelectNodes("symbolRef"))
            {
                SymbolRefs.Add(new FamilySymbolRef(refNode));
            }
        }

        /// <summary>
        /// Sorting comes first, so the written symbolRef order starts with Parent, and the
        /// in-memory list stays sorted afterwards.
        /// </summary>
        public XmlElement ToXml(XmlDocument doc)
        {
            SymbolRefs.SortByRole();

            XmlElement ele = doc.CreateElement("core");
            XmlAttribute attr1 = doc.CreateAttribute("name");
            attr1.Value = Name;
            ele.Attributes.Append(attr1);

            // A core without an xref, such as one made by the name constructor, is given an empty
            // relative xref with an undefined position, written with ip " ".
            if (Xref == null)
            {
                Xref = new FamilyXref("", "", false, false, 0, 0);
            }

            ele.AppendChild(Xref.ToXml(doc));
            foreach (FamilySymbolRef symRef in SymbolRefs)
            {
                ele.AppendChild(symRef.ToXml(doc));
            }

            return ele;
        }
    }

    //-------------------------------------------------------------------------------------//
    //		Family Core List Class			                                               //
    //-------------------------------------------------------------------------------------//
    public class FamilyCoreList : System.Collections.IEnumerable
    {
        private List<FamilyCore> objList;

        //used for indexing by name
        private Hashtable indexList;

        public FamilyCoreList()
        {
            objList = new List<FamilyCore>();
            indexList = new Hashtable();
        }

        /// <summary>
        /// Reads every child node as a core, whereas Family.Load selects only core elements.
        /// </summary>
        public FamilyCoreList(XmlNode node) : this()
        {
            //add each core node to the list
            foreach (XmlNode coreNode in node.ChildNodes)
            {
                Add(new FamilyCore(coreNode));
            }
        }

        //Return the index of the specific core, -1 if not found
        public int IndexOf(FamilyCore core)
        {
            // Matches by reference, so a different FamilyCore object with the same name is
            // reported as -1.
            for (int i = 0; i < this.Count; i++)
            {
                if (ReferenceEquals(core, this[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        public void Add(FamilyCore core)
        {
            // The single core of a non-compound family is stored under the empty-string key; a
            // second core with the same name ignoring case makes Hashtable.Add throw.
            objList.Add(core);

            //add this core's name to the index list so it can be used for lookups
            indexList.Add(core.Name.ToLower(), objList.Count - 1);
        }

        public void Remove(FamilyCore core)
        {
            this.objList.Remove(core);
            indexList.Remove(core.Name.ToLower());
            for (int i = 0; i < objList.Count; i++)
            {
                indexList[objList[i].Name.ToLower()] = i;
            }
        }

        public void RemoveAll()
        {
            this.objList.Clear();
            indexList.Clear();
        }

        public FamilyCore this[int index]
        {
            get { return this.objList[index]; }
        }

        public FamilyCore this[string name]
        {
            get
            {
                try
                {
                    // Used by Family.GetRoleDesc. A core name that is not present returns null
                    // through the catch.
                    return this.objList[(int)indexList[name.ToLower()]];
                }
                catch
                {
                    return null;
                }
            }
        }

        public int Count
        {
            get { return this.objList.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return objList.GetEnumerator();
        }
    }
}
