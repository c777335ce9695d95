/*
 * XML model of a ServiceAccounts reply whose ServiceAccountInfo elements become
 * MMSServiceAccountInfo entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CymeVel.MMS.Models
{
    [XmlRoot("ServiceAccounts")]
    public class ServiceAccountsForUserResponse
    {
        [XmlElement("ServiceAccountInfo")]
        public List<MMSServiceAccountInfo> Accounts { get; set; }
    }
}
