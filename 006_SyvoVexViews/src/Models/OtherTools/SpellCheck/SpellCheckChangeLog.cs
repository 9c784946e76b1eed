/*
 * Plain holder pairing an element index with two spell check result collections; it contains no
 * logic.
 */
using System.Collections.Generic;
using SyvoVex.Models.SpellCheck;

namespace SyvoVex.Views.Models.OtherTools.SpellCheck;
public class SpellCheckChangeLog {
    public int ElementIndex {
        get;
        set;
    }
    public IEnumerable<SpellCheckResultItem> Changes {
        get;
        set;
    }
    /// <summary>
    /// A List, unlike Changes, so items can be added later; both stay null until set.
    /// </summary>
    public List<SpellCheckResultItem> FollowUps {
        get;
        set;
    }
}
