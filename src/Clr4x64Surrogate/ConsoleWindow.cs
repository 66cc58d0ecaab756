/*
 * A diagnostic form, reachable from App's tray menu, that collects text lines and lists the
 * managed objects. Static WriteLine calls go to the most recently constructed instance. Lines
 * written before the form loads are buffered and replayed in OnLoad, and later writes from other
 * threads are posted through App.SynchronizationContext. Once App hands over the object table
 * through SetManagedObjectTable, a one-second timer refreshes two tree branches: it marks every
 * node stale, unmarks each node whose Guid is still reported, adds nodes for new objects and
 * removes the rest. Closing only hides the form while OnlyHideOnClose is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.HostProcess
{
    public partial class ConsoleWindow : Form
    {
        /// <summary>
        /// Set by the constructor, so the static WriteLine overloads write to the last window
        /// created and silently drop text while no window exists.
        /// </summary>
        private static ConsoleWindow _theInstance;

        public ConsoleWindow()
        {
            InitializeComponent();

            _theInstance = this;

            _bufferedLines = new List<string>();

            _lblClrVersion.Text = string.Format(CultureInfo.InvariantCulture, Resources.ClrVersionTemplate,
                Environment.Version.ToString(4));

            // Defaults to true, so the close box hides the window instead of closing it, and App's
            // tray menu can show it again.
            OnlyHideOnClose = true;
        }

        public bool OnlyHideOnClose { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            ShowInTaskbar = false;

            // Process all buffered writes from before this window was created
            _loaded = true;
            // _loaded must already be true here; otherwise WriteLineInternal would add each
            // replayed line back into the list being enumerated, which throws.
            foreach (string line in _bufferedLines)
            {
                WriteLineInternal(line);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            if (OnlyHideOnClose)
            {
                // Application can only be terminated the hard way
                e.Cancel = true;
                Hide();
            }
        }

        private readonly List<string> _bufferedLines;
        private bool _loaded;

        /// <summary>
        /// Writing anything to the console form backed by Stdout WILL cause deadlocks Dispose of Application, just get rid of all Stdout-related code
        /// </summary>
        private void WriteLineInternal(object text)
        {
            // Before OnLoad, text is stored as a string, with null kept as null so that it later
            // becomes an empty line.
            if (!_loaded)
            {
                _bufferedLines.Add(text != null ? text.ToString() : null);
                return;
            }

            // A call from another thread does not touch _txtOutput; it is posted to
            // App.SynchronizationContext and re-enters this method from there.
            if (InvokeRequired)
            {
                App.SynchronizationContext.Post(WriteLineInternal, text);
                return;
            }

            // A null text produces only the line break.
            if (text != null)
                _txtOutput.AppendText(text.ToString());

            _txtOutput.AppendText(Environment.NewLine);
        }

        /// <summary>
        /// Writes an empty line to console, if any.
        /// </summary>
        public static void WriteLine()
        {
            if (_theInstance != null)
                _theInstance.WriteLineInternal(null);
        }

        /// <summary>
        /// Writes a message to console, if any.
        /// </summary>
        /// <param name="text"> The message to write</param>
        public static void WriteLine(string text)
        {
            if (_theInstance != null)
                _theInstance.WriteLineInternal(text);
        }

        /// <summary>
        /// Writes a message to console, if any.
        /// </summary>
        /// <param name="text">A composed format string</param>
        /// <param name="args">Arguments to format string</param>
        public static void WriteLine(string text, params object[] args)
        {
            if (_theInstance != null)
            {
                // Formatting uses the invariant culture and runs only when a window exists; a
                // placeholder with no matching argument throws FormatException before anything is
                // written.
                string message = string.Format(CultureInfo.InvariantCulture, text, args);
                _theInstance.WriteLineInternal(message);
            }
        }

        private void mnuForceShutdown_Click(object sender, EventArgs e)
        {
            // Force close
            Close();
        }

        private IManagedObjectTable _managedObjectTable;

        internal void SetManagedObjectTable(IManagedObjectTable managedObjectTable)
        {
            _managedObjectTable = managedObjectTable;

            // Send waits until the timer has been started through App's synchronization context,
            // so refreshing begins only after the table is in place.
            App.SynchronizationContext.Send(() => _refreshTreeTimer.Start());
        }

        private void UpdateTree()
        {
            // Until a table is set, the tree keeps the nodes from the designer.
            if (_managedObjectTable == null)
                return;

            var objects = _managedObjectTable.GetAllObjects();

            // Both root nodes come from the designer resources and are looked up by their key
            // names.
            var proxyListRoot = _managedItemsTree.Nodes["Proxies"];
            var localObjectListRoot = _managedItemsTree.Nodes["LocalObjects"];

            // Initialize stale flags for each node
            foreach (var node in proxyListRoot.Nodes)
                ((ManagedObjectTreeNode)node).MarkedForDeletion = true;

            foreach (var node in localObjectListRoot.Nodes)
                ((ManagedObjectTreeNode)node).MarkedForDeletion = true;

            // An object that is neither a ManagedRemoteObject nor a ManagedLocalObject is not
            // shown.
            foreach (var o in objects)
            {
                if (o is ManagedRemoteObject)
                    AddToTree(o, proxyListRoot);

                if (o is ManagedLocalObject)
                    AddToTree(o, localObjectListRoot);
            }

            // Build list of all stale nodes
            var staleNodes = new List<TreeNode>();
            // Stale nodes are collected first and removed afterwards, because removing a node
            // while enumerating its parent's Nodes would disturb that enumeration.
            foreach (ManagedObjectTreeNode node in proxyListRoot.Nodes)
            {
                if (node.MarkedForDeletion)
                    staleNodes.Add(node);
            }

            foreach (ManagedObjectTreeNode node in localObjectListRoot.Nodes)
            {
                if (node.MarkedForDeletion)
                    staleNodes.Add(node);
            }

            // Remove all the stale nodes now
            foreach (var node in staleNodes)
                node.Remove();
        }

        /// <summary>
        /// Looks up a node by the object's reference Guid and clears its stale flag, or appends a
        /// new node if none matches. The search is linear, so 100 objects checked against 100 nodes
        /// can take up to 10,000 comparisons per tick.
        /// </summary>
        private static void AddToTree(ManagedObject managedObject, TreeNode root)
        {
            var found = false;
            foreach (ManagedObjectTreeNode node in root.Nodes)
            {
                if (node.Reference == managedObject.Reference.Id)
                {
                    node.MarkedForDeletion = false;
                    found = true;
                    break;
                }
            }

            if (!found)
                root.Nodes.Add(new ManagedObjectTreeNode(managedObject));
        }

        private void mnuForceGarbageCollection_Click(object sender, EventArgs e)
        {
            // Triggered from the Tools menu; the next timer tick shows whichever objects the table
            // still reports.
            GC.Collect();
        }

        private void _refreshTreeTimer_Tick(object sender, EventArgs e)
        {
            UpdateTree();
        }

        private class ManagedObjectTreeNode : TreeNode
        {
            public ManagedObjectTreeNode(ManagedObject managedObject)
            {
                // The interface name is only the display text. AddToTree matches on the Guid, so
                // two objects with the same interface still get separate nodes.
                Text = managedObject.Reference.ImplementedInterface;
                Reference = managedObject.Reference.Id;
                MarkedForDeletion = false;
            }

            public Guid Reference { get; private set; }

            public bool MarkedForDeletion { get; set; }
        }
    }
}
