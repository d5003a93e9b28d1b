/*
 * Indexes phone contacts in a digit tree keyed by integer signatures and searches that tree for a
 * typed digit pattern. ContactsTree first tries a saved file, then fetches contacts from the phone
 * store on a background thread. It turns each display name into signature numbers and inserts one
 * ContactEx copy per signature into a fresh ContactsTreeNode root, which is saved and then swapped
 * in under a lock. Nodes consume a path's decimal digits from the lowest place up. A search
 * records its pattern as current before it starts; each node visit compares against the global
 * tree's current pattern and stops once a newer one is set, and results reach the page only if the
 * pattern is still current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.UserData;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;

namespace ZalvaNor
{
    /// <summary>
    /// A node at depth k holds the paths whose k lowest digits equal m_Path; each digit slot holds
    /// either a child node, a single contact, or nothing, and contacts whose digits are used up go
    /// to m_ContactsList.
    /// </summary>
    public class ContactsTreeNode
    {
        public ContactsTreeNode[] m_Nodes = new ContactsTreeNode[10];
        public ContactEx[] m_Contacts = new ContactEx[10];
        public ContactEx[] m_ContactsList = null;
        /// <summary>
        /// Place value of the digit this node reads: 1 at the root, multiplied by 10 for each level
        /// down.
        /// </summary>
        public int m_Degree = 1;

        public int _path;
        /// <summary>
        /// Setting the path also sets m_Degree to the smallest power of ten not below it, e.g. path
        /// 52 gives degree 100 and path 0 gives 1; a child's digit is added at that place. A zero
        /// digit leaves the path as it was, so AddNode sets a subnode's degree from its parent's.
        /// </summary>
        public int m_Path {get{return _path;} set { _path = value; int d = 1; while (d < _path) d *= 10; m_Degree = d;}}

        /// <summary>
        /// Descends by the lowest digit of path, passing path/10 to the child, while cnt keeps its
        /// full Path so it can be moved down later. Example: the root holds Path 152 in slot 2, and
        /// Path 352 arrives. Both move into a new child, where they collide again at slot 5. A
        /// grandchild with m_Path 52 then holds them at slots 1 and 3.
        /// </summary>
        public void AddNode(ContactEx cnt,int path)
        {
            if (path > 0)
            {
                int p = path % 10;
                ContactsTreeNode node = m_Nodes[p];
                if (node != null)
                {
                    node.AddNode(cnt,(path / 10));
                }
                else
                {
                    ContactEx cntx = m_Contacts[p];
                    if (cntx != null)
                    {
                        node = new ContactsTreeNode();
                        node.m_Path = m_Path + p * m_Degree;
                        // Set after m_Path because the setter derives the degree from the value
                        // alone: path 5 followed by digit 0 leaves m_Path at 5, for which the
                        // setter gives 10 instead of 100.
                        node.m_Degree = m_Degree * 10;
                        m_Nodes[p] = node;
                        // The displaced contact's remaining digits are recomputed from its full
                        // Path: dividing by m_Degree drops the digits used above this node, and
                        // dividing by 10 drops this node's digit.
                        node.AddNode(cntx,(cntx.Path / m_Degree / 10));
                        // The slot is cleared so that it is represented only by the new child.
                        m_Contacts[p] = null;
                        node.AddNode(cnt, (path / 10));
                    }
                    else
                    {
                        m_Contacts[p] = cnt;
                    }
                }
            }
            else
            {
                // All digits are used, so cnt is appended to an array that grows by one element
                // per call, keeping insertion order.
                int l = ((m_ContactsList == null) ? 0 : m_ContactsList.Length);
                ContactEx[] newList = new ContactEx[l + 1];
                int i; for (i = 0; i < l; i++)newList[i] = m_ContactsList[i];
                newList[i] = cnt;
                m_ContactsList = newList;
            }
        }

        //
        // за раз ищем и в узле и в дочерних узлах
        // ret - список для ссылок на найденные Contact ы
        // pattern - число цифр для поиска. при поиске в узле 0, при поиске в дочернем узле - -1
        public int SearchNodes(LinkedList<ContactEx> ret, int pattern)
        {
            // d is m_Degree divided by 10 once per level below the node where the pattern ran out,
            // so it equals that node's degree. For example, if the pattern ran out at degree 10, a
            // grandchild of degree 1000 gets pattern -2 and d 10, and m_Path % d is the full typed
            // pattern.
            int d = m_Degree; for (int i = 0; i > pattern; i--)d /= 10;
            // Rebuilds the full typed pattern from the digits consumed so far (m_Path) plus the
            // remaining ones shifted into place, and ends this branch if a newer pattern is
            // current; at the root this is just pattern.
            if (pattern >= 0)
            { if (ContactsTree.doAbort(m_Path + (pattern * m_Degree))) return 0; }
            else
            { if (ContactsTree.doAbort(m_Path % d)) return 0; }
            //
            int degree = 1; while (degree < pattern) degree *= 10;
            // degree is the smallest power of ten not below pattern (10 for 7, 100 for 52, 1 for 0
            // or less); while digits remain, only the slot of the lowest one is followed.
            if (pattern > 0)
            {
                int p = pattern % 10;
                // Slots 0 and 1 are never searched: a remaining digit below 2 ends this branch and
                // returns 0.
                if (p < 2) return 0;
                ContactsTreeNode node = m_Nodes[p];
                if (node != null)
                {
                    node.SearchNodes(ret, pattern / 10);
                }
                else
                {
                    // A lone contact in the slot still matches when its higher digits continue the
                    // remaining pattern.
                    ContactEx cntx = m_Contacts[p];
                    if (cntx != null)
                    {
                        int path = cntx.Path;
                        // Example: at the root (m_Path 0, m_Degree 1), pattern 52 and a contact
                        // with Path 3252. 3252 ≥ 52 and 3252 % 100 is 52, so the contact matches
                        // and CheckDublicates gets 52 and 100.
                        if (path >= (m_Path + (m_Degree * pattern)))
                        {
                            if ((path / m_Degree) % degree == (pattern)
                                && CheckDublicates(cntx, m_Path + (pattern * m_Degree), m_Degree * degree)
                                )
                            {
                                ret.AddLast(cntx);
                            }
                        }
                    }
                }
            }
            else
            {
                // Pattern used up: every contact held here or below matches, and each is checked
                // against the full pattern m_Path % d so that a contact filed under several
                // signatures is listed once.
                int i;
                for (i = 0; i < m_Contacts.Length; i++)
                {
                    if (m_Contacts[i] != null)
                    { 
                        if (CheckDublicates(m_Contacts[i], m_Path % d, d))
                        ret.AddLast(m_Contacts[i]);
                    }
                }
                if (m_ContactsList != null)
                    for (i = 0; i < m_ContactsList.Length; i++)
                    {
                        if (m_ContactsList[i] != null)
                        {
                            if (CheckDublicates(m_ContactsList[i], m_Path % d, d))
                                ret.AddLast(m_ContactsList[i]);
                        }
                    }
                // Children get pattern one lower only so that d keeps pointing at the degree of
                // the node where matching finished.
                for (i = 0; i < m_Nodes.Length; i++)
                {
                    if (m_Nodes[i] != null)
                        m_Nodes[i].SearchNodes(ret, pattern - 1);
                }
            }
            //
            return ret.Count;
        }

        //
        // изучаем дерево данного контакта. сравниваем со всеми, которые есть в дереве.
        // если есть совпадение тут, а контакт прописан раньше, выключаем
        // pattern - сравнение идет по паттерну вида word.x (  105212.2 )
        // degree - указывает глубину поиска совпадения по pattern
        private bool CheckDublicates(ContactEx cnt, int pattern, int degree)
        {
            // Takes the first signature entry whose low digits equal pattern and accepts cnt only
            // if it is the copy filed under that entry. With Signature {152, 352}, pattern 52 and
            // degree 100, the copy with Path 152 passes and the copy with Path 352 does not. If no
            // entry matches, the result is false.
            for (int i = 0; i < cnt.Signature.Length; i++)
            {
                if (cnt.Signature[i] >= pattern && (cnt.Signature[i] % degree) == pattern)
                {
                    return (cnt.Path == cnt.Signature[i]);
                }
            }
            return false;
        }
    }

    // все функции работы с контактами относятся к этому классу
    public class ContactsTree
    {
        public const int buttonMax = 14;

        /// <summary>
        /// Phone contact store; its SearchCompleted event drives every rebuild of the tree.
        /// </summary>
        private Contacts m_Contacts = new Contacts();
        /// <summary>
        /// One entry per contact from the last rebuild, indexed by ContactEx.arrayIdx; entries are
        /// null for contacts with neither phone numbers nor email addresses.
        /// </summary>
        public ContactEx[] m_AllContactsArray;

        /// <summary>
        /// Current search tree, replaced as a whole by SetRootNode.
        /// </summary>
        ContactsTreeNode m_Root = new ContactsTreeNode();
        public Signature m_Signature;
        public Brush m_AlertBrush;

        /// <summary>
        /// Guards the initiated flag and the current search pattern, which are written from
        /// background threads.
        /// </summary>
        private object m_SyncObject = new object();
        private bool m_isTreeInitiated;
        bool isMTloading = true;


        public bool  isTreeInitiated() 
        {
        	bool state = false;
            Monitor.Enter(m_SyncObject);
            try
            {
                state = m_isTreeInitiated;
            }
            catch (Exception) { }
            finally 
            {
        	    Monitor.Exit(m_SyncObject);
            }
            return state;
        }
        public void TreeInitiated(bool state = true)
        {
            Monitor.Enter(m_SyncObject);
            try
            {
                m_isTreeInitiated = state;
            }
            catch (Exception) { }
            finally
            {
                Monitor.Exit(m_SyncObject);
            }
        }

        private static LinkedList<Thread> m_AllThreads = new LinkedList<Thread>();
        private myTimer m_AsynchStart;
        /// <summary>
        /// The value doAbort compares against; it is written before a search thread starts.
        /// </summary>
        private int m_CurrentSearchPattern;

        public int GetCurrentSearchPattern()
        {
            int pattern = 0;
            Monitor.Enter(m_SyncObject);
            try
            {
                pattern = m_CurrentSearchPattern;
            }
            catch (Exception) { }
            finally
            {
                Monitor.Exit(m_SyncObject);
            }
            return pattern;
        }
        public void SetCurrentSearchPattern(int pattern)
        {
            Monitor.Enter(m_SyncObject);
            try
            {
                m_CurrentSearchPattern = pattern;
            }
            catch (Exception) { }
            finally
            {
                Monitor.Exit(m_SyncObject);
            }
        }

        /// <summary>
        /// Locks the root object itself, the same object SetRootNode locks while swapping.
        /// </summary>
        public ContactsTreeNode GetRootNode()
        {
            ContactsTreeNode node = null;
            if (m_Root != null)
            {        	
                Monitor.Enter(m_Root);
                try
                {
                    node = m_Root;
                }
                catch (Exception) { }
                finally
                {
                    Monitor.Exit(m_Root);
                }
            }
            return node;
        }
        /// <summary>
        /// Swaps the root and the contacts array together under the old root's lock; callers
        /// already holding the old root keep searching it.
        /// </summary>
        public void SetRootNode(ContactsTreeNode node,ContactEx[] allContacts)
        {
            if (m_Root != null)
            {
                ContactsTreeNode lockNode = m_Root;
        	    Monitor.Enter(lockNode);
                try
                {
                    m_Root = node;
                    m_AllContactsArray = allContacts;
                }
                catch (Exception) { }
                finally
                {
                    Monitor.Exit(lockNode);
                }
            }
        }



        private static ContactsTree m_GlobalTree = null;
        /// <summary>
        /// Creates the shared tree on the first call and returns the same instance afterwards;
        /// doAbort always consults this instance.
        /// </summary>
        public static ContactsTree GetGlobalTree()
        {
            if (m_GlobalTree == null)
            {
                m_GlobalTree = new ContactsTree();
            }
            return m_GlobalTree;
        }




        public ContactsTree()
        {
            m_Signature = new Signature(true);
            InitTree();
        }

        /// <summary>
        /// Subscribes before any store query can start, then runs Load on a new thread because
        /// isMTloading starts true.
        /// </summary>
        private void InitTree()
        {
            m_Contacts.SearchCompleted += new EventHandler<ContactsSearchEventArgs>(Contacts_SearchCompleted);
            m_AsynchStart = new myTimer();
            if (isMTloading)
            {
                Thread thread1 = new Thread(Load);
                thread1.Start();
            }
            else Load();
        }

        /// <summary>
        /// Tries the saved file first, and if it loads, searches can run at once. A phone-store
        /// query is still started when nothing loaded or auto-refresh is on; its result arrives in
        /// Contacts_SearchCompleted.
        /// </summary>
        public void Load()
        {
            if (isTreeInitiated()) return;
            //
            // load from file or create new one
            //
            bool loaded;
            ContactsSerializer ser = new ContactsSerializer(fileName);
            //
            loaded=ser.LoadTree(this);
            if (loaded) TreeInitiated();
            //
            // rebuild tree starting from contacts database
            //
            AppSettings s = AppSettings.getSettings();
            if (!loaded || s.isAutoRefresh)
            {
                m_Contacts.SearchAsync(String.Empty, FilterKind.DisplayName, "ContactsTree");
                return;
            }
        }

        /// <summary>
        /// Starts a new phone-store query from a fresh thread; the rebuild then happens in
        /// Contacts_SearchCompleted, as on load.
        /// </summary>
        public void ManualRefreshTree()
        {
            m_AsynchStart = new myTimer();
            Thread thread1 = new Thread(RunRefreshTree);
            thread1.Start();
        }
        public void RunRefreshTree()
        {
            m_Contacts.SearchAsync(String.Empty, FilterKind.DisplayName, "ContactsTree");
        }

        /// <summary>
        /// Builds a complete new tree beside the live one, saves it, then swaps it in, so searches
        /// keep using the old tree until SetRootNode.
        /// </summary>
        private void Contacts_SearchCompleted(object sender, ContactsSearchEventArgs e)
        {
            int ii;

            myTimer t0 = new myTimer();
            //
            // load
            ContactsTreeNode newRoot = new ContactsTreeNode();
            //
            ii = 0;
            // Sized to all results so that each index equals the contact's arrayIdx.
            ContactEx[] newAllContacts= new ContactEx[e.Results.Count()];

            foreach (Contact cnt in e.Results)
            {
                newAllContacts[ii]=AddContact(cnt,newRoot,ii);
                ii++;
            }
            
            myTimer t1 = new myTimer();
            {
                Save(newRoot,newAllContacts);
                //
                SetRootNode(newRoot,newAllContacts);
                TreeInitiated();
                Message.White();
            }
        }

        //
        //
        //
        public ContactEx AddContact(Contact cnt, ContactsTreeNode root,int idx = -1)
        {
            // Contacts with neither a phone number nor an email address return null and are not
            // added. Otherwise one copy is filed per signature entry, each with Path set to that
            // entry and all sharing the same sig array. The returned base copy has Path 0.
            int[] sig = null;
            //
            var numList = cnt.PhoneNumbers;
            if (numList.Count() == 0) 
                if (cnt.EmailAddresses == null || cnt.EmailAddresses.Count() == 0) return null;
            //
            m_Signature.GenSignature(ref sig, cnt.DisplayName);
            ContactEx cnte = new ContactEx(cnt, sig, 0, idx);
            //
            // add contact to tree
            //
            for (int j = 0; j < sig.Length; j++)
            {
                ContactEx cnte2 = new ContactEx(cnte, sig, sig[j], idx);
                root.AddNode(cnte2, cnte2.Path);
            }
            //
            return cnte;
        }

        // асинхронно телефонный поиск по паттерну
        public void AsynchSearchContacts(int pattern, MainPage mp)
        {
            // The pattern is made current before the thread starts, so older searches abort at
            // their next node visit and this one does not.
            Thread thread1 = new Thread(() => { this.SearchContacts(pattern, mp); });
            SetCurrentSearchPattern(pattern);
            thread1.Start();
        }

        /// <summary>
        /// True when pattern is no longer the global tree's current search pattern.
        /// </summary>
        public static bool doAbort(int pattern)
        {
            ContactsTree tree = GetGlobalTree();
            int currentPattern = tree.GetCurrentSearchPattern();
            return currentPattern != pattern;
        }


        //
        // запуск из отдельного потока
        //
        public void SearchContacts(int pattern, MainPage mp)
        {
            //
            try
            {
                // Patterns of 0 or less skip the tree and publish an empty list.
                LinkedList<ContactEx> ret = new LinkedList<ContactEx>();
                //
                // поиск ведем только в непустом списке
                //
                if (pattern > 0)
                {
                    ContactsTreeNode root = GetRootNode();
                    root.SearchNodes(ret,pattern);
                }
                //
                // запускаем поиск в потоке GUI
                //

                int currentPattern = GetCurrentSearchPattern();
                // Results are shown only if no newer pattern was set meanwhile; the dial button
                // appears when nothing matched.
                if (currentPattern == pattern)
                {
                    mp.Dispatcher.BeginInvoke(() =>
                    {
                        mp.lbChoice.ItemsSource = ret;
                        mp.DialButton.Visibility = ((mp.lbChoice.Items.Count == 0) ? Visibility.Visible : Visibility.Collapsed);
                    });
                }
            }
            catch (Exception e)
            {
                // Errors are shown in a message box only under a debugger and are otherwise
                // dropped.
                if (Debugger.IsAttached)
                {
                    Message.Box(e.Message);
                }
            }
        }

        /// <summary>
        /// Synchronous search on the caller's thread. Pattern 0 lists every contact once, through
        /// the copy holding its first non-negative signature entry.
        /// </summary>
        public LinkedList<ContactEx> SearchContacts(int pattern)
        {
            LinkedList<ContactEx> ret = new LinkedList<ContactEx>();
            // Sets the global pattern so that doAbort does not end this search early.
            GetGlobalTree().SetCurrentSearchPattern(pattern);
            ContactsTreeNode root = GetRootNode();
            root.SearchNodes(ret, pattern);
            return ret;
        }


        /// <summary>
        /// Writes the tree and the array to fileName; it is called before the swap, so the file
        /// holds the tree being installed.
        /// </summary>
        public void Save(ContactsTreeNode root, ContactEx[] allContacts)
        {
            ContactsSerializer ser = new ContactsSerializer(fileName);
            ser.SaveTree(root,allContacts);
        }

        public const string fileName = @"contacts.dat";
    }

}
