/*
 * Two data-contract classes for serialization: a ConfigTemplate holds a list of ConfigData
 * records, each a date and a task type string, under the names "Information", "date" and "type".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SyvoVex.Views.Models
{
    [DataContract]
    public class ConfigData
    {
        [DataMember(Name = "date", Order = 1)]
        public DateTime Date { get; set; }

        [DataMember(Name = "type", Order = 2)]
        public string TypeOfTask { get; set; }
    }

    [DataContract]
    public class ConfigTemplate
    {
        [DataMember(Name = "Information", Order = 1)]
        public List<ConfigData> UserInfo { get; set; }
    }
}
