/*
 * Looks up a fixed schema GUID for each preference kind.
 */
using System;
using System.Collections.Generic;

namespace SyvoVex.Models.Persistance;

public static class UserPreferencesSchemaIds
{
    private static readonly Dictionary<UserPreferencesType, Guid> _userPreferencesSchemaIds = new() {
        { UserPreferencesType.Send, new Guid("{314A14F9-9709-4878-838A-2EFA86091070}") },
        { UserPreferencesType.Retrieve, new Guid("{1D96FB16-8D3A-4309-85C9-6377AEB4D0B1}") }
    };
    
    public static Guid GetUserPreferenceSchemaIdByType(UserPreferencesType type)
    {
        // Only Send and Retrieve have entries; None or AdvancedRetrieve throw
        // KeyNotFoundException.
        return _userPreferencesSchemaIds[type];
    }
}
