// Replaces the DiffLib package, which no package source here serves: only the members that the
// program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DiffLib
{
    /// <summary>
    /// How an element of the first sequence relates to one of the second.
    /// </summary>
    public enum ChangeType
    {
        Same,
        Added,
        Deleted,
        Changed
    }

    /// <summary>
    /// Rates how alike two values are, from 0.0 (nothing alike) to 1.0 (the same).
    /// </summary>
    public interface ISimilarityComparer<in T>
    {
        double Compare(T value1, T value2);
    }

    /// <summary>
    /// Says whether a removed and an added value may be shown as one changed value.
    /// </summary>
    public interface IAlignmentFilter<in T>
    {
        bool CanAlign(T value1, T value2);
    }

    /// <summary>
    /// One step of an aligned diff. Element1 is default for Added, Element2 for Deleted.
    /// </summary>
    public class AlignedDiffChange<T>
    {
        public AlignedDiffChange(ChangeType change, T element1, T element2)
        {
            this.Change = change;
            this.Element1 = element1;
            this.Element2 = element2;
        }

        public ChangeType Change
        {
            get;
            private set;
        }

        public T Element1
        {
            get;
            private set;
        }

        public T Element2
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Diffs two sequences by a longest common subsequence, then pairs the removed and added
    /// elements between two matches into changes where the alignment filter allows it, with the
    /// greatest total similarity. All the work is done in the constructor.
    /// </summary>
    public class AlignedDiff<T> : IEnumerable<AlignedDiffChange<T>>
    {
        private readonly List<AlignedDiffChange<T>> changes = new List<AlignedDiffChange<T>>();

        private readonly List<T> list1;

        private readonly List<T> list2;

        private readonly ISimilarityComparer<T> similarityComparer;

        private readonly IAlignmentFilter<T> alignmentFilter;

        public AlignedDiff(IEnumerable<T> collection1, IEnumerable<T> collection2, IEqualityComparer<T> equalityComparer, ISimilarityComparer<T> similarityComparer, IAlignmentFilter<T> alignmentFilter)
        {
            this.list1 = collection1.ToList();
            this.list2 = collection2.ToList();
            this.similarityComparer = similarityComparer;
            this.alignmentFilter = alignmentFilter;

            // Elements become int ids so that the LCS table compares ints only.
            Dictionary<T, int> idTable = new Dictionary<T, int>(equalityComparer);
            int[] a = toIds(this.list1, idTable);
            int[] b = toIds(this.list2, idTable);
            int n1 = a.Length;
            int n2 = b.Length;
            int prefix = 0;
            while (prefix < n1 && prefix < n2 && a[prefix] == b[prefix])
            {
                prefix++;
            }
            int suffix = 0;
            while (suffix < n1 - prefix && suffix < n2 - prefix && a[n1 - 1 - suffix] == b[n2 - 1 - suffix])
            {
                suffix++;
            }

            // lcs[i, j] is the LCS length of the middle parts from i and j on.
            int m1 = n1 - prefix - suffix;
            int m2 = n2 - prefix - suffix;
            int[,] lcs = new int[m1 + 1, m2 + 1];
            for (int i = m1 - 1; i >= 0; i--)
            {
                for (int j = m2 - 1; j >= 0; j--)
                {
                    if (a[prefix + i] == b[prefix + j])
                    {
                        lcs[i, j] = lcs[i + 1, j + 1] + 1;
                    }
                    else
                    {
                        lcs[i, j] = Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
                    }
                }
            }

            List<KeyValuePair<int, int>> matches = new List<KeyValuePair<int, int>>();
            for (int k = 0; k < prefix; k++)
            {
                matches.Add(new KeyValuePair<int, int>(k, k));
            }
            int x = 0;
            int y = 0;
            while (x < m1 && y < m2)
            {
                if (a[prefix + x] == b[prefix + y])
                {
                    matches.Add(new KeyValuePair<int, int>(prefix + x, prefix + y));
                    x++;
                    y++;
                }
                else if (lcs[x + 1, y] >= lcs[x, y + 1])
                {
                    x++;
                }
                else
                {
                    y++;
                }
            }
            for (int k = 0; k < suffix; k++)
            {
                matches.Add(new KeyValuePair<int, int>(n1 - suffix + k, n2 - suffix + k));
            }

            int next1 = 0;
            int next2 = 0;
            foreach (KeyValuePair<int, int> match in matches)
            {
                this.alignStretch(next1, match.Key, next2, match.Value);
                this.changes.Add(new AlignedDiffChange<T>(ChangeType.Same, this.list1[match.Key], this.list2[match.Value]));
                next1 = match.Key + 1;
                next2 = match.Value + 1;
            }
            this.alignStretch(next1, n1, next2, n2);
        }

        private static int[] toIds(List<T> list, Dictionary<T, int> idTable)
        {
            int[] ids = new int[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                int id = -1;
                if (list[i] != null && !idTable.TryGetValue(list[i], out id))
                {
                    id = idTable.Count;
                    idTable.Add(list[i], id);
                }
                ids[i] = id;
            }
            return ids;
        }

        /// <summary>
        /// Emits the removed elements [start1, end1) and the added elements [start2, end2):
        /// aligned pairs as Changed, the rest as Deleted or Added, deleted before added.
        /// </summary>
        private void alignStretch(int start1, int end1, int start2, int end2)
        {
            int n = end1 - start1;
            int m = end2 - start2;
            // best[i, j] is the greatest total similarity from i and j on; take marks a pair.
            double[,] best = new double[n + 1, m + 1];
            bool[,] take = new bool[n + 1, m + 1];
            for (int i = n - 1; i >= 0; i--)
            {
                for (int j = m - 1; j >= 0; j--)
                {
                    best[i, j] = Math.Max(best[i + 1, j], best[i, j + 1]);
                    T e1 = this.list1[start1 + i];
                    T e2 = this.list2[start2 + j];
                    if (this.alignmentFilter.CanAlign(e1, e2))
                    {
                        double score = best[i + 1, j + 1] + this.similarityComparer.Compare(e1, e2);
                        if (score >= best[i, j])
                        {
                            best[i, j] = score;
                            take[i, j] = true;
                        }
                    }
                }
            }

            int next1 = 0;
            int next2 = 0;
            int x = 0;
            int y = 0;
            while (x < n && y < m)
            {
                if (take[x, y])
                {
                    this.addRest(start1 + next1, start1 + x, start2 + next2, start2 + y);
                    this.changes.Add(new AlignedDiffChange<T>(ChangeType.Changed, this.list1[start1 + x], this.list2[start2 + y]));
                    x++;
                    y++;
                    next1 = x;
                    next2 = y;
                }
                else if (best[x + 1, y] >= best[x, y + 1])
                {
                    x++;
                }
                else
                {
                    y++;
                }
            }
            this.addRest(start1 + next1, end1, start2 + next2, end2);
        }

        private void addRest(int start1, int end1, int start2, int end2)
        {
            for (int i = start1; i < end1; i++)
            {
                this.changes.Add(new AlignedDiffChange<T>(ChangeType.Deleted, this.list1[i], default(T)));
            }
            for (int j = start2; j < end2; j++)
            {
                this.changes.Add(new AlignedDiffChange<T>(ChangeType.Added, default(T), this.list2[j]));
            }
        }

        public IEnumerator<AlignedDiffChange<T>> GetEnumerator()
        {
            return this.changes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
