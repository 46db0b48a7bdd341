using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Web;
using AlveNia;
using System.Data;
using System.Text;
using BelneVio;
using BelneVio.Diagnostics;
using TopContractsBLBase;

namespace AlbeRio
{
    /// <summary>
    /// Wrapper class for utilities performing general functio as part of the Business Layer logic
    /// </summary>
    public class Utils
    {
        #region Public properties

        #region System tables

        /// <summary>
        /// Gets a List object with the name of the Available system tables of the DB
        /// </summary>
        public static List<string> SysTablesNames
        {
            get
            {
                // Builds a new list on every call, in the enum's declaration order, so callers may
                // change the result without affecting other callers.
                return Enum.GetNames(typeof(SysTables)).ToList();
            }
        }
        #endregion

        #region Entity tables

        /// <summary>
        /// Gets a List object with the name of the Available entity tables of the DB
        /// </summary>
        public static List<string> EntityTablesNames
        {
            get
            {
                // Builds a new list on every call, in the enum's declaration order, so callers may
                // change the result without affecting other callers.
                return Enum.GetNames(typeof(EntityTables)).ToList();
            }
        }

        #endregion

        #endregion

        #region Public static methods

        #region Access and refresh cache

        /// <summary>
        /// Gets the Condition for the user to edit the information of a contracts in the web (BL Layer)
        /// </summary>
        /// <param name="contractID">The contract ID to get the information for</param>
        /// <param name="InfoPipe">Object containing the operational info</param>
        /// <returns> if the user can edit the contract</returns>
        public static bool UserCanEditContract(long contractID, InfoPipe InfoPipe)
        {
            // Throws NullReferenceException when InfoPipe or its User is null, and the cast fails
            // if User.ID holds no value.
            return AlveNia.Contracts.UserCanEditContract(contractID, (long)InfoPipe.User.ID, null);
        }

        /// <summary>
        /// Gets the Condition for the user to view the information of a contracts in the web (BL Layer)
        /// </summary>
        /// <param name="contractID">The contract ID to get the information for</param>
        /// <param name="InfoPipe">Object containing the operational info</param>
        /// <returns> if the user can view the contract</returns>
        public static bool UserCanViewContract(long contractID, InfoPipe InfoPipe)
        {
            // Throws NullReferenceException when InfoPipe or its User is null, and the cast fails
            // if User.ID holds no value.
            return AlveNia.Contracts.UserCanViewContract(contractID, (long)InfoPipe.User.ID, null);
        }

        #endregion


        #region Catalogue methods

        /// <summary>
        /// Returns the Catalogue definition serialized as an XML string.
        /// </summary>
        /// <param name="catalogueDefinition">The definition data to e serialized</param>
        /// <returns>XML representation of the catalogue definition</returns>
        public static string ConvertCatalogueDefinitionDataToXML(CatalogueDefinition catalogueDefinition)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the serializer from adding the
            // default xsi and xsd namespace declarations to the root element.
            ns.Add("", "");
            XmlWriterSettings sett = new XmlWriterSettings();
            sett.OmitXmlDeclaration = true;
            // Passing false keeps the UTF-8 byte order mark out of the stream, so the returned
            // string does not start with a U+FEFF character.
            sett.Encoding = new UTF8Encoding(false);
            sett.Indent = true;

            // GetType() is the runtime type, so a subclass of CatalogueDefinition is serialized
            // with its own root and members. A null argument throws NullReferenceException here.
            XmlSerializer xmlSerializer = new XmlSerializer(catalogueDefinition.GetType());
            MemoryStream memoryStream = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(memoryStream, sett);

            //Update the charset to UTF-8 as the default of the Encoding Class is UTF-16
            //UTF-8 charset must ve used otherwise encoding error raises in Japanese characters

            xmlSerializer.Serialize(xmlWriter, catalogueDefinition, ns);
            // The writer is never flushed or closed before the buffer is read, so output still
            // held in the XmlWriter buffer may be missing from the returned string.
            return Encoding.UTF8.GetString(memoryStream.ToArray()).ToString();
        }

        

        /// <summary>
        /// Method to convert a String on XML format to a CatalogueSyncData
        /// </summary>
        /// <param name="Xml">string to e parsed</param>
        /// <returns>CatalogueSyncData objecg</returns>
        public static CatalogueSyncData ConvertXMLToCatalogueSyncData(string Xml)
        {
            CatalogueSyncData catalogue = new CatalogueSyncData();

            XmlSerializer serializer = new XmlSerializer(catalogue.GetType());

            // XmlSerializer throws InvalidOperationException when the XML does not match
            // CatalogueSyncData; the reader and StringReader are then left unclosed because no
            // try/finally surrounds them. A null Xml makes StringReader throw
            // ArgumentNullException.
            StringReader sr = new StringReader(Xml);
            XmlTextReader Reader = new XmlTextReader(sr);
            // A null resolver stops the reader from loading external DTDs or entities that the
            // incoming XML refers to.
            Reader.XmlResolver = null;
            catalogue = (CatalogueSyncData)serializer.Deserialize(Reader);
            Reader.Close();
            sr.Close();

            return catalogue;
        }

        /// <summary>
        /// Method to convert a String on XML format to a CatalogueDefinition
        /// </summary>
        /// <param name="Xml">string to e parsed</param>
        /// <returns>CatalogueDefinition object</returns>
        public static CatalogueDefinition ConvertXMLToCatalogueDefinition(string Xml)
        {
            CatalogueDefinition catDef = new CatalogueDefinition();

            XmlSerializer serializer = new XmlSerializer(catDef.GetType());

            // Malformed XML or XML that does not match CatalogueDefinition makes Deserialize
            // throw, and the readers are then not closed.
            StringReader sr = new StringReader(Xml);
            XmlTextReader Reader = new XmlTextReader(sr);
            // A null resolver stops the reader from loading external DTDs or entities that the
            // incoming XML refers to.
            Reader.XmlResolver = null;
            catDef = (CatalogueDefinition)serializer.Deserialize(Reader);
            Reader.Close();
            sr.Close();

            return catDef;
        }
        #endregion

        /// <summary>
        /// This method will return the cache time flags that notify for the mudified status of the entities
        /// that are related to licence calculations. The values will be used to traverse the licence Cache
        /// for possible updates
        /// </summary>
        /// <returns>The CacheTimeFlags structure containing the change marker for some on the entities
        /// related to the licensing</returns>
        public static CacheTimeFlags GetCacheTimeFlags()
        {
            return ApplicationCachedData.GetCacheTimeFlags();
        }

        /// <summary>
        /// This method will return a list of the word document templates
        /// </summary>
        public static List<WordTemplates> GetDocTemplatesName()
        {
            return ApplicationCachedData.WordDocTemplatesName;
        }

        #endregion

        #region Internal static methods

        /// <summary>
        /// Method to log warnings to the event log and throw an exception to notify the error
        /// </summary>
        /// <param name="warningTitle">The warning title to use to group the log message</param>
        /// <param name="warningText">The warning details as text</param>
        /// <param name="exceptionType">The type of exception to be thrown, should have a Constructor that take as parameter (string) as text to show and (string, Exception) as message and inner exception</param>
        /// <param name="textForException">Text to include in the exception thrown</param>
        /// <param name="innerException">Inner Exception</param>
        internal static void LogWarningAndThrowException(string warningTitle, string warningText, Type exceptionType, string textForException = null, Exception innerException = null)
        {
            // Picks a constructor only by how many parameters it has, not by their types, so the
            // exception type needs public constructors taking nothing, (string) and (string,
            // Exception). If the needed constructor is missing, FirstOrDefault returns null and
            // Invoke raises NullReferenceException before anything is logged.
            var cons = exceptionType.GetConstructors();
            System.Reflection.ConstructorInfo c = null;
            Exception e = null;

            // A null textForException always uses the parameterless constructor, even when
            // innerException is supplied; the inner exception is then neither passed on nor
            // logged.
            if (textForException == null)
            {
                c = cons.FirstOrDefault(ct => ct.GetParameters().Count() == 0);
                e = (Exception)c.Invoke(new object[] { });
            }
            else if (innerException == null)
            {
                c = cons.FirstOrDefault(ct => ct.GetParameters().Count() == 1);
                e = (Exception)c.Invoke(new object[] { textForException });
            }
            else
            {
                c = cons.FirstOrDefault(ct => ct.GetParameters().Count() == 2);
                e = (Exception)c.Invoke(new object[] { textForException, innerException });
            }

            // The warning is logged only after the exception object has been built, so a failing
            // constructor lookup leaves no log entry. warningText fills the {0} placeholder.
            Logger.WriteGeneralWarning(warningTitle, "Exception caught by system and user was notified. Reason for exception: {0}", warningText);

            // Thrown from here, so the stack trace starts in this method rather than in the caller
            // that reported the problem.
            throw e;
        }

        #endregion
    }
}
