/*
 * Lazily reads a comma-separated table from StringResolver in four-field records and yields a
 * CategoryInfo for each record whose first field matches name. When no name is given, it yields
 * every record, but only if CategoryReader.a() returns true. GetEnumerator copies nameArgument
 * into name, and MoveNext keeps its place in state and index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

internal static partial class CategoryReader
{
    private static partial class Parser
    {
        private sealed class CategoryEnumerable : IEnumerable<CategoryInfo>, IEnumerable, IEnumerator<CategoryInfo>, IDisposable, IEnumerator
        {
            /// <summary>
            /// A value of -2 lets GetEnumerator reuse this object, 0 starts a pass, 1 resumes after
            /// a yielded record, and -1 means running or finished.
            /// </summary>
            private int state;

            private CategoryInfo current;

            /// <summary>
            /// Reuse in GetEnumerator is allowed only on the creating thread; other threads get a
            /// new instance.
            /// </summary>
            private readonly int initialThreadId;

            private string name;

            /// <summary>
            /// Callers set nameArgument; name is the per-enumerator copy that MoveNext reads.
            /// </summary>
            internal string nameArgument;

            private string[] entries;

            private int index;

            [DebuggerHidden]
            public CategoryEnumerable(int state)
            {
                this.state = state;
                this.initialThreadId = Thread.CurrentThread.ManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }

            bool IEnumerator.MoveNext()
            {
                if (this.state == 1)
                {
                    this.state = -1;
                    // On resume, this skips to the next four-field record before the loop
                    // continues.
                    this.index += 4;
                }
                else if (this.state == 0)
                {
                    this.state = -1;
                    // Fields 0 to 2 of each record must exist or the reads below throw; the fourth
                    // field is never read.
                    this.entries = StringResolver.GetString(1913277954).Split(',');
                    if (this.name == null)
                    {
                        // With no name filter, nothing is yielded unless CategoryReader.a()
                        // returns true.
                        if (!CategoryReader.a())
                        {
                            return false;
                        }
                    }
                    this.index = 0;
                }
                else
                {
                    return false;
                }
                for (; this.index < this.entries.Length; this.index += 4)
                {
                    string text = this.entries[this.index];
                    // Matching is ordinal and case-sensitive, and scanning continues after a
                    // match, so duplicate names yield several records.
                    if (this.name != null && !text.Equals(this.name, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    CategoryInfo info = new CategoryInfo();
                    info.mw = text;
                    string text2 = this.entries[this.index + 1];
                    // Text before the first '|' holds flag letters. For example, "ac|Label" sets d
                    // and f true, sets e false and stores "Label" in c. Without a '|', the flags
                    // keep their initial values.
                    int separatorIndex = text2.IndexOf('|');
                    if (separatorIndex >= 0)
                    {
                        string text3 = text2.Substring(0, separatorIndex);
                        text2 = text2.Substring(separatorIndex + 1);
                        info.d = (text3.IndexOf('a') != -1);
                        info.e = (text3.IndexOf('b') != -1);
                        info.f = (text3.IndexOf('c') != -1);
                    }
                    info.c = text2;
                    info.i = this.entries[this.index + 2];
                    this.current = info;
                    this.state = 1;
                    return true;
                }
                return false;
            }

            CategoryInfo IEnumerator<CategoryInfo>.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Restarting is unsupported; call GetEnumerator again for a new pass.
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return this.current;
                }
            }

            [DebuggerHidden]
            IEnumerator<CategoryInfo> IEnumerable<CategoryInfo>.GetEnumerator()
            {
                CategoryEnumerable result;
                if (this.state == -2 && this.initialThreadId == Thread.CurrentThread.ManagedThreadId)
                {
                    this.state = 0;
                    result = this;
                }
                else
                {
                    result = new CategoryEnumerable(0);
                }
                result.name = this.nameArgument;
                return result;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<CategoryInfo>)this).GetEnumerator();
            }
        }
    }
}
