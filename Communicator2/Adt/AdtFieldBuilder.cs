/*
 * Turns the children of a DataBinding XML element into an AdtField made of one location and one
 * display-form mapper. build takes the first two non-comment children. It hands the first to
 * buildAdtLocation and the second, if present, to buildDisplayFormMapper. buildAdtLocation
 * dispatches on the element name and recurses for the composite AlternativeLocations and
 * AdtTimeDelta elements, so locations can nest to any depth. Leaf elements are checked for child
 * nodes and attribute names before their object is built, and malformed input ends in an Exception
 * naming the node.
 */
using System;
using System.Collections;
using System.Xml;

namespace Communicator2.Adt
{

    public class AdtFieldBuilder
    {
        public static AdtField build(XmlNode dataBindingNode)
        {
            XmlNode adtLocationNode = null;
            XmlNode adtDisplayFormMapperNode = null;
            // Only comment nodes are skipped. The first other child becomes the location, the
            // second becomes the mapper, and any later children are never read.
            foreach (XmlNode node in dataBindingNode.ChildNodes)
            {
                if (node.Name == "#comment")
                    continue;
                if (adtLocationNode == null)
                {
                    adtLocationNode = node;
                }
                else if (adtDisplayFormMapperNode == null)
                {
                    adtDisplayFormMapperNode = node;
                }
            }
            if (adtLocationNode == null)
                throw new Exception("DataBinding: missing AdtLocation node");
            
            AdtLocation adtLocation = buildAdtLocation(adtLocationNode);
            // Without a second child the field gets a plain AdtDisplayFormMapper.
            AdtDisplayFormMapper adtDisplayFormMapper = adtDisplayFormMapperNode == null
                ? new AdtDisplayFormMapper()
                : buildDisplayFormMapper(adtDisplayFormMapperNode);
            
            return new AdtField(adtLocation, adtDisplayFormMapper);
        }
        
        private static AdtLocation buildAdtLocation(XmlNode node)
        {
            // Dispatch is by exact, case-sensitive element name. Any other name, including the
            // #text name of a text node, falls through to the exception below.
            if (node.Name == "AlternativeLocations")
                return buildAlternativeLocations(node);
            if (node.Name == "AdtTimeDelta")
                return buildAdtTimeDelta(node);
            if (node.Name == "CustomerAdtLocation")
                return buildCustomerAdtLocation(node);
            if (node.Name == "XpathAdtLocation")
                return buildXpathAdtLocation(node);
            if (node.Name == "CdaNameLocation")
                return buildCdaNameLocation(node);
            throw new Exception("expected AdtLocation node: " + node.Name);
        }
        
        private static AdtLocation buildAlternativeLocations(XmlNode node)
        {
            Util.ensureNoUnknownAttribs(node, noAttribNames);

            // Each child is built recursively, so an alternative can itself be an
            // AlternativeLocations or AdtTimeDelta. An element with no non-comment children gives
            // an empty array.
            ArrayList list = new ArrayList();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "#comment")
                    continue;
                list.Add(buildAdtLocation(child));
            }
            
            return new AlternativeLocations((AdtLocation[])list.ToArray(typeof(AdtLocation)));
        }
        
        private static AdtLocation buildAdtTimeDelta(XmlNode node)
        {
            ArrayList list = new ArrayList();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "#comment")
                    continue;
                list.Add(buildAdtLocation(child));
            }
            // Exactly two locations are required and their order is kept: the first child becomes
            // the first constructor argument. Three children, for example, are all built and then
            // rejected here.
            if (list.Count != 2)
                throw new Exception("AdtTimeDelta: expected 2 AdtLocations");
            return new AdtTimeDelta((AdtLocation)list[0], (AdtLocation)list[1]);
        }
        
        private static AdtLocation buildCustomerAdtLocation(XmlNode node)
        {
            ensureNoChildNodes(node);
    
            Util.ensureNoUnknownAttribs(node, customerAdtLocationAttribNames);
            XmlAttribute srcAttrib = node.Attributes["src"];
            if (srcAttrib == null)
                throw new Exception("CustomerAdtLocation needs src attrib");
            XmlAttribute groupAttrib = node.Attributes["group"];
            XmlAttribute deleteIfValueEqualsAttrib = node.Attributes["deleteIfValueEquals"];
            
            // Only src is mandatory. A missing group or deleteIfValueEquals attribute is passed as
            // null rather than as an empty string.
            return new CustomerAdtLocation(
                srcAttrib.Value,
                groupAttrib == null ? null : groupAttrib.Value,
                deleteIfValueEqualsAttrib == null ? null : deleteIfValueEqualsAttrib.Value);
        }

        private static AdtLocation buildXpathAdtLocation(XmlNode node)
        {
            ensureNoChildNodes(node);
            
            Util.ensureNoUnknownAttribs(node, xpathAdtLocationAttribNames);
            XmlAttribute srcAttrib = node.Attributes["src"];
            if (srcAttrib == null)
                throw new Exception("XpathAdtLocation needs src attrib");
            return new XpathAdtLocation(srcAttrib.Value);
        }

        private static AdtLocation buildCdaNameLocation(XmlNode node)
        {
            ensureNoChildNodes(node);
            
            // Accepts the same single src attribute as XpathAdtLocation.
            Util.ensureNoUnknownAttribs(node, xpathAdtLocationAttribNames);
            XmlAttribute srcAttrib = node.Attributes["src"];
            if (srcAttrib == null)
                throw new Exception("CdaNameLocation needs src attrib");
            return new CdaNameLocation(srcAttrib.Value);
        }

        private static AdtDisplayFormMapper buildDisplayFormMapper(XmlNode node)
        {
            // Mappers are leaves: a child node or any attribute is rejected.
            if (node.Name == "AdtDateMapper")
            {
                ensureNoChildNodes(node);
                Util.ensureNoUnknownAttribs(node, noAttribNames);
                return new AdtDateMapper();
            }
            if (node.Name == "AdtGenderMapper")
            {
                ensureNoChildNodes(node);
                Util.ensureNoUnknownAttribs(node, noAttribNames);
                return new AdtGenderMapper();
            }
            throw new Exception("unexpected DataBinding child node for AdtXyzMapper: "+node.Name);
        }

        /// <summary>
        /// ChildNodes counts comments and text as well as elements, so unlike build and
        /// processChildNodes this rejects even a comment inside a leaf element.
        /// </summary>
        private static void ensureNoChildNodes(XmlNode node)
        {
            if (node.ChildNodes.Count > 0)
                throw new Exception("unexpected child node of "+node.Name);
        }

        /// <summary>
        /// Attribute-name lists handed to Util.ensureNoUnknownAttribs for each element kind.
        /// </summary>
        private static string[] customerAdtLocationAttribNames = new string[] {"src", "group", "deleteIfValueEquals"};
        private static string[] xpathAdtLocationAttribNames = new string[] {"src"};
        private static string[] noAttribNames = new string[] {};
    }

}
