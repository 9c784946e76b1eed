/*
 * Names four assertion conditions: true, false, null and not null.
 */
using System;

namespace SyvoVex.Views.Annotations
{
    /// <summary>
    /// Enum for the condition kinds.
    /// </summary>
    public enum AssertionConditionType
    {
        IS_TRUE,
        IS_FALSE,
        IS_NULL,
        IS_NOT_NULL
    }
}
