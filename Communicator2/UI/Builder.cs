/*
 * Builds a Windows Forms control tree from an XML layout description. buildControl dispatches on
 * the element name to a build method. That method checks the allowed attributes, creates the
 * control and recursively builds its children through processChildNodes. A DataBinding child is
 * not built as a control but handed, together with its control, to the DataBinder given to the
 * constructor. Each control is laid out by ControlUtil.performLayout once its own children exist,
 * so layout runs from the leaves upward. The static name arrays set which attributes and child
 * elements each element kind may have.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Xml;

namespace Communicator2.UI
{
    public class Builder
    {
        private DataBinder dataBinder;

        public Builder(DataBinder binder)
        {
            dataBinder = binder;
        }

        public Control buildControl(XmlNode node)
        {
        
            Control control;
            // Names are matched exactly and case-sensitively. An unlisted name throws, and that
            // includes Option outside a Select.
            if (node.Name == "GroupBox")
                control = buildGroupBox(node);
            else if (node.Name == "TableLayoutPanel")
                control = buildTableLayoutPanel(node);
            else if (node.Name == "VerticalStripPanel")
                control = buildVerticalStripPanel(node);
            else if (node.Name == "Row")
                control = buildRow(node);
            else if (node.Name == "TextBox")
                control = buildTextBox(node);
            else if (node.Name == "CheckBox")
                control = buildCheckBox(node);
            else if (node.Name == "RadioButton")
                control = buildRadioButton(node);
            else if (node.Name == "Label")
                control = buildLabel(node);
            else if (node.Name == "Select")
            {
                control = buildSelect(node);
            }
            else
                throw new Exception("unknown node name " + node.Name);
            
            // Runs after the build method returned, so any children of a container are already
            // added and laid out.
            ControlUtil.performLayout(control);
            
            return control;
        }
        
        private Control buildTableLayoutPanel(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, tableLayoutPanelAttribNames);
            TableLayoutPanel panel = new TableLayoutPanel();
            // A missing IdenticalRowHeights attribute means false.
            panel.setIdenticalRowHeights(parseBoolXmlAttrib(node, "IdenticalRowHeights", false));
            buildAndAddChildControls(panel, node, tableLayoutPanelChildNodeNames);
            return panel;
        }
       
        
        private Control buildVerticalStripPanel(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, verticalStripPanelAttribNames);
            Control panel = new VerticalStripPanel();
            buildAndAddChildControls(panel, node, verticalStripPanelChildNodeNames);
            return panel;
        }
       
        private Control buildGroupBox(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, groupBoxAttribNames);

            GroupBox groupBox = new GroupBox();
            // A missing Title leaves the group box with a null Text.
            groupBox.Text = getXmlAttrib(node, "Title");

            buildAndAddChildControls(groupBox, node, groupBoxChildNodeNames);

            // Exactly one child control is required. Comments and the DataBinding child do not
            // count, since they are not built as controls.
            if (groupBox.Controls.Count != 1)
                throw new Exception("expected 1 child component for GroupBox (use a TableLayoutPanel for example to group more)");
                
            return groupBox;
        }
        
        private Control buildRow(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, rowAttribNames);
            Row row = new Row();
            buildAndAddChildControls(row, node, rowChildNodeNames);
            return row;
        }
       
        private Control buildLabel(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, labelAttribNames);
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Text = getXmlAttrib(node, "Text");
            // Called with an empty list so that only comments and a DataBinding may appear inside.
            // This call is also how the label's DataBinding reaches the binder.
            buildAndAddChildControls(label, node, noChildNodeNames);
            return label;
        }
       
        private Control buildTextBox(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, textBoxAttribNames);
            TextBox textBox = new TextBox();
            textBox.MaxLength = parseIntXmlAttrib(node, "MaxLength", 0);
            textBox.ReadOnly = parseBoolXmlAttrib(node, "ReadOnly", false);
            textBox.Lines = parseIntXmlAttrib(node, "Lines", 1);
            textBox.BorderStyle = parseBorderStyle(node, "BorderStyle", BorderStyle.Fixed3D);
            buildAndAddChildControls(textBox, node, noChildNodeNames);
            return textBox;
        }
       
        private Control buildCheckBox(XmlNode node)
        {
            // Check boxes accept only the Text attribute, using the same list as labels.
            Util.ensureNoUnknownAttribs(node, labelAttribNames);
            CheckBox checkBox = new CheckBox();
            checkBox.Text = getXmlAttrib(node, "Text");
            buildAndAddChildControls(checkBox, node, noChildNodeNames);
            return checkBox;
        }

        private Control buildRadioButton(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, labelAttribNames);
            RadioButton radioButton = new RadioButton();
            radioButton.Text = getXmlAttrib(node, "Text");
            buildAndAddChildControls(radioButton, node, noChildNodeNames);
            return radioButton;
        }
       
        private Control buildSelect(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, selectAttribNames);

            Select comboBox = new Select();
            
            // Uses buildOption instead of addChildControl, so Option children become combo box
            // items rather than child controls.
            processChildNodes(comboBox, node, selectChildNodeNames,
                new ChildNodeProcessor(buildOption));
            
            return comboBox;
        }
       
        private void buildOption(Control control, XmlNode option)
        {
            Util.ensureNoUnknownAttribs(option, optionAttribNames);
            // Passes no control. This call only checks that the Option element holds nothing but
            // comments or a DataBinding.
            buildAndAddChildControls(null, option, noChildNodeNames);
            string text = getXmlAttrib(option, "Text");
            string val = getXmlAttrib(option, "Value");
            // Both attributes are required. An empty string passes this check; only a missing
            // attribute fails.
            if (val == null || text == null)
            {
                throw new Exception("Option needs Value and Text attributes");
            }
            ((ComboBox)control).Items.Add(new ComboBoxOption(val, text));
        }

        private bool parseBoolXmlAttrib(XmlNode node, string attribName, bool defaultVal)
        {
            string sval = getXmlAttrib(node, attribName);
            if (sval == null)
                return defaultVal;
            // bool.Parse accepts true or false in any letter case; any other text throws a
            // FormatException.
            return bool.Parse(sval);
        }

        private int parseIntXmlAttrib(XmlNode node, string attribName, int defaultVal)
        {
            string sval = getXmlAttrib(node, attribName);
            if (sval == null)
                return defaultVal;
            // A non-numeric value makes int.Parse throw, and no range is checked here.
            return int.Parse(sval);
        }

        private BorderStyle parseBorderStyle(XmlNode node, string attribName, BorderStyle defaultVal)
        {
            string sval = getXmlAttrib(node, attribName);
            if (sval == null)
                return defaultVal;
            // Only None is recognised. Any other text, even another BorderStyle name such as
            // FixedSingle, throws.
            if (sval == "None")
                return BorderStyle.None;
            throw new Exception("unexpected BorderStyle: "+sval);
        }

        private void buildAndAddChildControls(
            Control control, 
            XmlNode node, 
            string[] allowedChildNodeNames)
        {
            processChildNodes(control, node, allowedChildNodeNames, 
                new ChildNodeProcessor(addChildControl));
        }
        
        private void addChildControl(Control control, XmlNode childNode)
        {
            // This is where the tree build recurses: the child's whole subtree is built and laid
            // out before it is added.
            control.Controls.Add(buildControl(childNode));
        }

        /// <summary>
        /// Lets processChildNodes share its filtering between adding child controls and adding
        /// Select options.
        /// </summary>
        private delegate void ChildNodeProcessor(Control control, XmlNode childNode);

        // processes all child nodes that are not DataBinding or comment nodes.
        private void processChildNodes(
            Control control, 
            XmlNode node, 
            string[] allowedChildNodeNames,
            ChildNodeProcessor processChildNode)
        {
            XmlNodeList children = node.ChildNodes;
            // Tracks DataBinding so that a second one throws. The binding is applied to the
            // current control as soon as it is met, before later siblings are processed.
            bool foundDataBinding = false;
            foreach (XmlNode child in children)
            {
                if (child.Name == "DataBinding")
                {
                    if (foundDataBinding)
                        throw new Exception("unexpected: multiple DataBinding child nodes");
                    dataBinder.bind(control, child);
                    foundDataBinding = true;
                    continue;
                }
                if (child.Name == "#comment")
                    continue;
                // Checked after DataBinding and comments are handled, so those two may appear
                // under every element whatever its list says.
                if (!Util.contains(allowedChildNodeNames, child.Name))
                    throw new Exception("unexpected Row child node: "+child.Name);
                processChildNode(control, child);
            }
        }

        private static string getXmlAttrib(XmlNode node, string attribName)
        {
            XmlNode attrib = node.Attributes.GetNamedItem(attribName);
            // Returns null, not an empty string, for a missing attribute; the parse helpers read
            // null as "use the default".
            return attrib == null ? null : attrib.Value;
        }
    
        /// <summary>
        /// Child names accepted by Row, VerticalStripPanel and GroupBox: every control kind except
        /// Row.
        /// </summary>
        private static string[] allNodeNamesExceptRow = new string[] {
            "VerticalStripPanel",
            "TableLayoutPanel",
            "GroupBox",
            "Label",
            "TextBox",
            "CheckBox",
            "RadioButton",
            "Select",
            "TableLayoutPanel",
            "GroupBox"
        };

        private static string[] allNodeNames = new string[] {
            "VerticalStripPanel",
            "TableLayoutPanel",
            "GroupBox",
            "Label",
            "TextBox",
            "CheckBox",
            "RadioButton",
            "Select",
            "TableLayoutPanel",
            "GroupBox",
            "Row"
        };

        private static string[] rowChildNodeNames = allNodeNamesExceptRow;

        private static string[] verticalStripPanelChildNodeNames = allNodeNamesExceptRow;

        /// <summary>
        /// TableLayoutPanel takes only Row elements, and a Row cannot hold another Row directly.
        /// </summary>
        private static string[] tableLayoutPanelChildNodeNames = new string[] {"Row"};
        
        private static string[] groupBoxChildNodeNames = allNodeNamesExceptRow;
    
        /// <summary>
        /// Used for leaf controls and Option, which allow no child element besides comments and
        /// DataBinding.
        /// </summary>
        private static string[] noChildNodeNames = new string[] {};
    
        private static string[] selectChildNodeNames = new string[] {"Option"};

        private static string[] tableLayoutPanelAttribNames = new string[] {"IdenticalRowHeights"};

        private static string[] verticalStripPanelAttribNames = new string[] {};

        private static string[] groupBoxAttribNames = new string[] {"Title"};

        private static string[] rowAttribNames = new string[] {};
    
        private static string[] labelAttribNames = new string[] {"Text"};

        private static string[] textBoxAttribNames = new string[] {"MaxLength", "ReadOnly", "Lines", "BorderStyle"};
    
        private static string[] selectAttribNames = new string[] {};

        private static string[] optionAttribNames = new string[] {"Value", "Text"};
    }

    /// <summary>
    /// A plain Panel. Its element name is the only child that TableLayoutPanel accepts.
    /// </summary>
    public class Row : Panel
    {
        public Row()
        {
        }
    }
}
