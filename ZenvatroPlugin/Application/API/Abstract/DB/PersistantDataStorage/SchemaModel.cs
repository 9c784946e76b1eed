using System;
using System.Collections.Generic;

namespace ZenvatroPlugin.Application.API.Abstract.DB.PersistantDataStorage;

/// <summary>Describes an extensible-storage schema whose fields are all strings.</summary>
public class SchemaModel
{
    public Guid GUID { get; set; }
    public string SchemaName { get; set; }
    public string VendorId { get; set; }

    /// <summary>Field names (the keys) with their values.</summary>
    public Dictionary<string, string> FieldsNameValuePairs { get; set; }
}
