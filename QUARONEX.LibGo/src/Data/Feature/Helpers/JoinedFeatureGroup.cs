/*
 * Groups the rows of two feature sequences by the text of a join column, so that each key holds
 * the rows from both sides that share it. When both join columns are given, first-set rows open or
 * extend groups. Second-set rows extend a matching group, or open their own group only when
 * keepUnjoined2 is set. Groups left without second-set rows are then removed unless keepUnjoined1
 * is set. When either join column is null, all rows go into one group under the empty key, or
 * Groups stays empty.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace QUARONEX.LibGo.Data.Feature.Helpers
{
    /// <summary>
    /// The rows from each side that share one join key; the lists passed in are stored and filled
    /// further, not copied.
    /// </summary>
    public class JoinedFeatureGroup
    {
        public readonly List<FeatureRow> Features1;
        public readonly List<FeatureRow> Features2;
        public JoinedFeatureGroup(List<FeatureRow> features1, List<FeatureRow> features2)
        {
            this.Features1 = features1;
            this.Features2 = features2;
        }
    }

    public class JoinedFeatureGroups
    {
        public readonly Dictionary<string, JoinedFeatureGroup> Groups;
        public JoinedFeatureGroups(IEnumerable<FeatureRow> features1, DataColumn joinCol1, IEnumerable<FeatureRow> features2, DataColumn joinCol2, bool keepUnjoined1, bool keepUnjoined2)
        {
            if (joinCol1 != null && joinCol2 != null)
            {
                Groups = new Dictionary<string, JoinedFeatureGroup>();
                foreach (var f in features1)
                {
                    // The key is the value's ToString, so an int 5 in one column and a string "5"
                    // in the other land in the same group.
                    var key = f[joinCol1].ToString();
                    if (Groups.TryGetValue(key, out var group))
                        group.Features1.Add(f);
                    else
                        Groups.Add(key, new JoinedFeatureGroup(new List<FeatureRow>(1){f}, new List<FeatureRow>(0)));
                }
                foreach (var f in features2)
                {
                    var key = f[joinCol2].ToString();
                    if (Groups.TryGetValue(key, out var group))
                        group.Features2.Add(f);
                    else
                    {
                        if (keepUnjoined2)
                            Groups.Add(key, new JoinedFeatureGroup(new List<FeatureRow>(0), new List<FeatureRow>(1){f}));
                    }
                }

                // Groups with no features from the second set are removed afterwards. The keys are
                // collected first because a Dictionary cannot be changed while it is being
                // enumerated.
                if (!keepUnjoined1)
                {
                    var keys = new List<string>();
                    foreach (var p in Groups)
                    {
                        // A group opened by a second-set row always holds that row, so this pass
                        // only removes groups built from first-set rows alone.
                        if (p.Value.Features2.Count == 0)
                            keys.Add(p.Key);
                    }
                    foreach (var k in keys)
                        Groups.Remove(k);
                }
            }
            else
            {
                var f1 = features1.ToList();
                var f2 = features2.ToList();
                if (f1.Count > 0 || f2.Count > 0)
                {
                    // Example: f1 with 3 rows and f2 empty gives a group only when keepUnjoined1
                    // is set; with both empty no group is ever made.
                    if ((f1.Count > 0 || keepUnjoined2) && (f2.Count > 0 || keepUnjoined1))
                    {
                        Groups = new Dictionary<string, JoinedFeatureGroup>(1);
                        Groups.Add(string.Empty, new JoinedFeatureGroup(f1, f2));
                        return;
                    }
                }
                Groups = new Dictionary<string, JoinedFeatureGroup>(0);
            }
        }
    }
}
