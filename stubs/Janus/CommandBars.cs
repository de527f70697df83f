// Stand-in for the Janus command bars (Janus.Windows.UI.CommandBars), a commercial control
// library that no registry serves. It holds only the members that Communicator2BugReport calls:
// a UICommandBar shows its commands as a plain WinForms MenuStrip and raises CommandClick with the
// clicked command. A menu item names its command by Key; text, enabled state and sub-commands come
// from the command of that Key in the UICommandManager.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Janus.Windows.UI.CommandBars
{
    public enum CommandBarType
    {
        MenuBar
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        private UICommand command_;

        public CommandEventArgs(UICommand command)
        {
            command_ = command;
        }

        public UICommand Command
        {
            get { return command_; }
        }
    }

    public class UICommandCollection : CollectionBase
    {
        public void AddRange(UICommand[] cmds)
        {
            foreach (UICommand cmd in cmds)
            {
                InnerList.Add(cmd);
            }
        }
    }

    public class UICommandBarCollection : CollectionBase
    {
        public void AddRange(UICommandBar[] bars)
        {
            foreach (UICommandBar bar in bars)
            {
                InnerList.Add(bar);
            }
        }
    }

    public class UICommand : Component
    {
        private UICommandCollection commands_ = new UICommandCollection();

        public UICommand(string key)
        {
            Key = key;
            IsEnabled = true;
        }

        public string Key { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }

        public UICommandCollection Commands
        {
            get { return commands_; }
        }
    }

    public class UICommandManager : Component, ISupportInitialize
    {
        private UICommandBarCollection commandBars_ = new UICommandBarCollection();
        private UICommandCollection commands_ = new UICommandCollection();

        public UICommandManager(IContainer container)
        {
            container.Add(this);
        }

        public UIRebar BottomRebar { get; set; }
        public UIRebar LeftRebar { get; set; }
        public UIRebar RightRebar { get; set; }
        public UIRebar TopRebar { get; set; }
        public ContainerControl ContainerControl { get; set; }
        public Guid Id { get; set; }

        public UICommandBarCollection CommandBars
        {
            get { return commandBars_; }
        }

        public UICommandCollection Commands
        {
            get { return commands_; }
        }

        /// <summary>
        /// The command of the same key in Commands, else the command itself.
        /// </summary>
        internal UICommand resolve(UICommand cmd)
        {
            foreach (UICommand c in commands_)
            {
                if (c.Key == cmd.Key)
                {
                    return c;
                }
            }
            return cmd;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class UIRebar : Panel, ISupportInitialize
    {
        private UICommandBarCollection commandBars_ = new UICommandBarCollection();

        public UICommandManager CommandManager { get; set; }

        public UICommandBarCollection CommandBars
        {
            get { return commandBars_; }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class UICommandBar : Control, ISupportInitialize
    {
        private UICommandCollection commands_ = new UICommandCollection();
        private MenuStrip menu_ = new MenuStrip();

        public UICommandBar()
        {
            menu_.Dock = DockStyle.Fill;
            Controls.Add(menu_);
        }

        public CommandBarType CommandBarType { get; set; }
        public UICommandManager CommandManager { get; set; }
        public string Key { get; set; }
        public int RowIndex { get; set; }

        public UICommandCollection Commands
        {
            get { return commands_; }
        }

        public event CommandEventHandler CommandClick;

        void ISupportInitialize.BeginInit() { }

        /// <summary>
        /// All commands are set by now: the menu is built from them.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            menu_.Items.Clear();
            foreach (UICommand cmd in commands_)
            {
                menu_.Items.Add(newItem(cmd));
            }
            if ((CommandManager != null) && (CommandManager.ContainerControl is Form))
            {
                ((Form) CommandManager.ContainerControl).MainMenuStrip = menu_;
            }
        }

        private UICommand resolve(UICommand cmd)
        {
            return (CommandManager == null) ? cmd : CommandManager.resolve(cmd);
        }

        private ToolStripMenuItem newItem(UICommand cmd)
        {
            UICommand target = resolve(cmd);
            ToolStripMenuItem item = new ToolStripMenuItem(target.Text);
            item.Tag = target;
            foreach (UICommand sub in target.Commands)
            {
                item.DropDownItems.Add(newItem(sub));
            }
            if (item.HasDropDownItems)
            {
                // IsEnabled may change at any time, so it is read when the menu opens.
                item.DropDownOpening += new EventHandler(item_DropDownOpening);
            }
            else
            {
                item.Click += new EventHandler(item_Click);
            }
            return item;
        }

        private void item_DropDownOpening(object sender, EventArgs e)
        {
            foreach (ToolStripItem sub in ((ToolStripMenuItem) sender).DropDownItems)
            {
                sub.Enabled = ((UICommand) sub.Tag).IsEnabled;
            }
        }

        private void item_Click(object sender, EventArgs e)
        {
            if (CommandClick != null)
            {
                CommandClick(this, new CommandEventArgs((UICommand) ((ToolStripItem) sender).Tag));
            }
        }
    }
}
