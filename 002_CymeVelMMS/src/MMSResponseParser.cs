/*
 * Turns raw MMS reply text into objects. Event lines become MMSEvent through a regex built from
 * the MMSEventType names, and XML replies go through XmlSerializer. Command keys come from a
 * confirmation's first word or the first XML element name. Every member is static, sharing only
 * the two compiled regexes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using CymeVel.MMS.Enums;
using CymeVel.MMS.Models;

namespace CymeVel.MMS
{
    public class MMSResponseParser
    {
        private static readonly string EntityNamePattern = "<(?<name>[^ >]+)";
        /// <summary>
        /// The type alternation is generated from MMSEventType, so new enum names are matched
        /// automatically. After the type comes either "id property=value" to end of line, or one
        /// word value with optional quotes; e.g. "mrad.T 7 Level=3" gives MRAD, Id 7, Property
        /// Level, Value 3 when T is an enum name.
        /// </summary>
        private static readonly string EventPattern = @"^(?<mrad>(MRAD|mrad)\.)?(?<type>" + String.Join("|", Enum.GetNames(typeof(MMSEventType))) + @") ((?<id>\S+) (?<property>[^=]*)=(?<value>[^\x0D\x0A]*)|(""?(?<value>\w+)""?))";

        private const char NewLineChar = '\n';
        private const char XMLStartChar = '<';

        private const string TypeGroup = "type";
        private const string IdGroup = "id";
        private const string PropertyGroup = "property";
        private const string ValueGroup = "value";
        private const string NameGroup = "name";
        private const string MradGroup = "mrad";


        private static Regex _eventRegex = new Regex(EventPattern);
        private static Regex _entityNameRegex = new Regex(EntityNamePattern);

        public static MMSEvent ParseEvent(string response)
        {
            // Only the start is anchored, so trailing text after a quoted value is ignored.
            var match = _eventRegex.Match(response);
            if(!match.Success)
            {
                return null;
            }

            return new MMSEvent()
            {
                Type = (MMSEventType)Enum.Parse(typeof(MMSEventType), match.Groups[TypeGroup].Value),
                MRAD = match.Groups[MradGroup].Success,
                Id = match.Groups[IdGroup].Value,
                Property = match.Groups[PropertyGroup].Value,
                Value = match.Groups[ValueGroup].Value
            };
        }

        public static T ParseXML<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));

            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }            
        }

        public static T ParseUiResponse<T>(string response) where T : class
        {
            try
            {
                // Any deserialization error is swallowed and reported as null.
                return ParseXML<T>(response);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetCommandKeyFromConfirmation(string command)
        {
            // "SET a b" yields "SET"; with no space the whole string is the key.
            int firstSpace = command.IndexOf(' ');

            if (firstSpace == -1)
            {
                return command;
            }

            return command.Substring(0, firstSpace);
        }

        public static string GetCommandKeyFromXML(string response)
        {
            // "<Status code=1>" yields "Status"; a leading "<?xml" declaration would yield "?xml".
            var match = _entityNameRegex.Match(response);
            if (!match.Success)
            {
                return null;
            }

            return match.Groups[NameGroup].Value;
        }

    }
}
