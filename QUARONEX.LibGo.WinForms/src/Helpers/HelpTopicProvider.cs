/*
 * Keeps a process-wide map from topic keys to HelpTopic objects and wires WinForms buttons and
 * forms so they can show those topics. A key is a main topic name, usually a type's full name,
 * optionally joined to a sub-topic with "|". getTopicKey builds it the same way for registration,
 * lookup and display. SetHelpTopic takes the write side of slimLock and every lookup takes the
 * read side, so topics can be registered from several threads. InitHelpButton and
 * InitHelpRequested attach a HelpRequestHandler that later calls showHelpTopicByKey with the
 * stored key, so the lookup happens when help is requested, not when it is wired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using System.Threading;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public sealed class HelpTopicProvider : IDisposable
    {
        /// <summary>
        /// Keyed by the output of getTopicKey and guarded by slimLock for every read and write.
        /// </summary>
        private readonly Dictionary<string, HelpTopic> topics = new Dictionary<string, HelpTopic>();
        /// <summary>
        /// volatile so the unlocked first null check in ActiveHelp sees a fully published instance
        /// that was written under lockObject.
        /// </summary>
        private static volatile HelpTopicProvider activeHelp;
        private static readonly object lockObject = new object();
        public static HelpTopicProvider ActiveHelp
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating a
                // provider.
                if (activeHelp == null)
                {
                    lock (lockObject)
                    {
                        if (activeHelp == null)
                            activeHelp = new HelpTopicProvider();
                    }
                }
                return activeHelp;
            }
        }

        /// <summary>
        /// SupportsRecursion lets a thread that already holds the read lock, for example while
        /// iterating EnumerateTopics, take it again in HasHelpTopic or a lookup without a
        /// LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim slimLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Private, so ActiveHelp is the only way to get an instance.
        /// </summary>
        private HelpTopicProvider()
        {
        }

        public void SetHelpTopic(HelpTopic topicLink, Type relatedType)
        {
            SetHelpTopic(topicLink, relatedType, null);
        }

        public void SetHelpTopic(HelpTopic topicLink, Type relatedType, string subTopic)
        {
            // relatedType.FullName becomes the main topic, so help registered for a type is found
            // by the type overloads of InitHelpButton, HasHelpTopic and ShowHelpTopic.
            SetHelpTopic(topicLink, relatedType.FullName, subTopic);
        }

        public void SetHelpTopic(HelpTopic topicLink, string mainTopic, string subTopic)
        {
            bool isMainTopic;
            var key = getTopicKey(mainTopic, subTopic, out isMainTopic);

            slimLock.EnterWriteLock();
            try
            {
                // TryAdd followed by the indexer makes this an add-or-replace: registering the
                // same key twice keeps the last HelpTopic.
                if (!topics.TryAdd(key, topicLink))
                {
                    topics[key] = topicLink;
                }
            }
            finally
            {
                slimLock.ExitWriteLock();
            }
        }

        public bool InitHelpButton(Button helpButton, Type relatedType)
        {
            return InitHelpButton(helpButton, relatedType, null);
        }

        public bool InitHelpButton(Button helpButton, Type relatedType, string subTopic)
        {
            return InitHelpButton(helpButton, relatedType.FullName, subTopic);
        }

        /// <summary>
        /// Returns whether a topic exists for the key. The button is made visible only in that case
        /// and hidden otherwise, and a handler is attached only when a button was given.
        /// </summary>
        public bool InitHelpButton(Button helpButton, string mainTopic, string subTopic = null)
        {
            bool isMainTopic;
            var key = getTopicKey(mainTopic, subTopic, out isMainTopic);

            slimLock.EnterReadLock();
            try
            {
                // A null or empty key, for example a null mainTopic with no subTopic, counts as
                // not found, so ContainsKey is never called with null.
                if (!string.IsNullOrEmpty(key)
                    && topics.ContainsKey(key))
                {
                    setHelpButtonEnabled(helpButton, true);
                    if (helpButton != null)
                        new HelpRequestHandler(this, GetRootParent(helpButton), helpButton, isMainTopic, key);
                    return true;
                }
                else
                {
                    setHelpButtonEnabled(helpButton, false);
                    return false;
                }
            }
            finally
            {
                slimLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Follows Parent links until it reaches a control with no parent. A control that has no
        /// parent is returned as is.
        /// </summary>
        private static Control GetRootParent(Control control)
        {
            Control parent;
            while ((parent = control.Parent) != null)
            {
                control = parent;
            }

            return control;
        }

        public bool InitHelpRequested(Control form)
        {
            // Uses the runtime type of form, so a derived form looks up its own full type name and
            // not a base class name.
            return InitHelpRequested(form, form.GetType());
        }

        public bool InitHelpRequested(Control form, Type relatedType)
        {
            return InitHelpRequested(form, relatedType.FullName);
        }

        /// <summary>
        /// Only main topics are wired here, because the sub-topic is always null and the key is
        /// mainTopic itself. No button is involved, so the handler gets null for it.
        /// </summary>
        public bool InitHelpRequested(Control form, string mainTopic)
        {
            bool isMainTopic;
            var key = getTopicKey(mainTopic, null, out isMainTopic);

            slimLock.EnterReadLock();
            try
            {
                if (!string.IsNullOrEmpty(key)
                    && topics.ContainsKey(key))
                {
                    new HelpRequestHandler(this, form, null, isMainTopic, key);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                slimLock.ExitReadLock();
            }
        }

        public bool HasHelpTopic(Type relatedType)
        {
            return HasHelpTopic(relatedType, null);
        }

        public bool HasHelpTopic(Type relatedType, string subTopic)
        {
            return HasHelpTopic(relatedType.FullName, subTopic);
        }

        public bool HasHelpTopic(string mainTopic, string subTopic = null)
        {
            // A null mainTopic returns false before any locking. An empty string still goes on to
            // the lookup.
            if (mainTopic == null)
                return false;

            bool isMainTopic;
            var key = getTopicKey(mainTopic, subTopic, out isMainTopic);

            slimLock.EnterReadLock();
            try
            {
                return topics.ContainsKey(key);
            }
            finally
            {
                slimLock.ExitReadLock();
            }
        }

        public void ShowHelpTopic(Form parentForm, Type relatedType)
        {
            ShowHelpTopic(parentForm, relatedType, null);
        }

        /// <summary>
        /// A null type or main topic returns silently, without the "no topic" message box that
        /// showHelpTopicByKey shows for a missing key.
        /// </summary>
        public void ShowHelpTopic(Form parentForm, Type relatedType, string subTopic)
        {
            if (relatedType == null)
                return;

            ShowHelpTopic(parentForm, relatedType.FullName, subTopic);
        }

        public void ShowHelpTopic(Form parentForm, string mainTopic, string subTopic = null)
        {
            if (mainTopic == null)
                return;

            bool isMainTopic;
            var key = getTopicKey(mainTopic, subTopic, out isMainTopic);

            showHelpTopicByKey(parentForm, key);
        }

        /// <summary>
        /// isMainTopic is true when subTopic is null or empty. Example: ("App.MainForm", "Export")
        /// gives "App.MainForm|Export"; ("App.MainForm", "") gives "App.MainForm"; (null, "Export")
        /// gives "|Export" because concatenating null yields an empty string.
        /// </summary>
        private static string getTopicKey(string mainTopic, string subTopic, out bool isMainTopic)
        {
            isMainTopic = string.IsNullOrEmpty(subTopic);
            string key;
            if (isMainTopic)
            {
                key = mainTopic;
            }
            else
            {
                key = mainTopic + "|" + subTopic;
            }

            return key;
        }

        /// <summary>
        /// This drives Visible, not Enabled: a button with no topic is hidden, and a null button is
        /// ignored.
        /// </summary>
        private static void setHelpButtonEnabled(Button helpButton, bool enabled)
        {
            if (helpButton != null)
            {
                helpButton.Visible = enabled;
            }
        }

        private void showHelpTopicByKey(Control parentForm, string topicKey)
        {
            
            HelpTopic topic;
            bool topicFound;
            // Only the dictionary lookup runs under the read lock. Showing the topic or the
            // message box happens after the lock is released, so a modal help window does not
            // block SetHelpTopic on other threads.
            slimLock.EnterReadLock();
            try
            {
                topicFound = topics.TryGetValue(topicKey, out topic);
            }
            finally
            {
                slimLock.ExitReadLock();
            }
            if (topicFound)
            {
                topic.ShowHelpTopic(parentForm);
            }
            else
            {
                // FindForm resolves the owning form for the message box. With a null parentForm
                // the box has no owner.
                MessageBoxEx.Show(parentForm?.FindForm(), ResLibGoStrings.No_related_help_topic_found, ResLibGoStrings.Help, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
            }
        }

        /// <summary>
        /// Stores the resolved key so ShowHelp can look it up again at request time, which means a
        /// topic replaced through SetHelpTopic after wiring is the one shown.
        /// </summary>
        private sealed class HelpRequestHandler : BaseHelpRequestHandler
        {
            private readonly string topicKey;

            public HelpRequestHandler(HelpTopicProvider helpProvider, Control parentForm, Button helpButton,
                                      bool isMainTopic, string topicKey)
                : base(helpProvider, parentForm, helpButton, isMainTopic)
            {
                this.topicKey = topicKey;
            }

            protected override void ShowHelp()
            {
                helpProvider.showHelpTopicByKey(parentForm, topicKey);
            }
        }

        public IEnumerable<KeyValuePair<string, HelpTopic>> EnumerateTopics()
        {
            // Because this is an iterator, the read lock is taken on the first MoveNext and held
            // until the loop ends or the enumerator is disposed. SetHelpTopic on other threads
            // waits for the whole enumeration.
            slimLock.EnterReadLock();
            try
            {
                foreach (var topicPair in topics)
                {
                    yield return topicPair;
                }
            }
            finally
            {
                slimLock.ExitReadLock();
            }
        }

        [Obsolete("Only use for generating list of unlinked forms.")]
        public void ShowListOfUnlinkedForms()
        {
            slimLock.EnterReadLock();
            try
            {
                // Only assemblies whose full name starts with "QUARONEX." are scanned; GetTypes
                // can throw if a type in such an assembly fails to load.
                var formTypes = AppDomain.CurrentDomain.GetAssemblies()
                                .Where(domainAssembly => domainAssembly.FullName.StartsWith("QUARONEX."))
                                .SelectMany(domainAssembly => domainAssembly.GetTypes(),
                                    (domainAssembly, assemblyType) => new { domainAssembly, assemblyType })
                                .Where(a => a.assemblyType.IsSubclassOf(typeof(Form)))
                                .Select(a => a.assemblyType.FullName)
                                .ToList();

                formTypes.Sort();
                // Only exact main-topic keys count, so a form registered only with sub-topics
                // ("Name|Sub") is still listed as unlinked.
                var unlinkedFormTypes = formTypes.Where(f => !topics.ContainsKey(f)).ToList();

                MessageBoxEx.Show("To regenerate this list uncomment the line \"HelpTopicProvider.ActiveHelp.ShowListOfUnlinkedForms();\" in Program.cs"
                    + Environment.NewLine + Environment.NewLine
                    + MiscHelpers.GetListString(unlinkedFormTypes, Environment.NewLine));
            }
            finally
            {
                slimLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Only the lock is released. ActiveHelp keeps returning this instance, and any later call
        /// that takes slimLock throws ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            slimLock.Dispose();
        }
    }
}
