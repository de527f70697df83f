/*
 * Saves and restores the shortcut keys of menu items identified by a string Tag, as lines of the
 * form number:commandId. Both directions first gather the tagged ToolStripMenuItems of a
 * ToolStrip, recursively, into a table keyed by tag. Only items in the current menu are therefore
 * written or updated.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Diagnostics;

namespace Communicator2
{
	/// <summary>
	/// Saves and loads the keyboard short cuts of ToolStrip menu items as text.
	/// </summary>
	class KeyboardShortcutSerializer
	{
		public static void saveKeyBindings(ToolStrip toolStrip, TextWriter writer) {
			// When two items share a tag, only the first one found in menu order is kept, so only
			// that one is written or updated.
			Hashtable command2items = new Hashtable();
			collectCommands(toolStrip, command2items);
			foreach(ToolStripMenuItem item in command2items.Values) {
				string commandId = (string) item.Tag;
				if(commandId.IndexOf("\n") != -1) {
					throw new Exception("illegal commandId with linebreak");
				}
				// The Keys value is written as an integer; Ctrl+S, for example, is 131155.
				writer.Write((int) item.ShortcutKeys);
				writer.Write(':');
				writer.Write(commandId);
				writer.Write('\n');
			}
		}

		public static void loadKeyBindings(ToolStrip toolStrip, TextReader reader) {
			// 1) collect all the menu items with their tag ids
			//		save them in a hashtable
			Hashtable command2items = new Hashtable();
			collectCommands(toolStrip, command2items);

			while(true) {
				string line = reader.ReadLine();
				if(line == null) break;
				// Lines without a colon are skipped. The split is at the first colon, so a command
				// id may itself contain colons.
				int idx = line.IndexOf(':');
				if(idx == -1) continue;
				string keyString = line.Substring(0, idx);
				string command = line.Substring(idx + 1);
				// A non-numeric key part makes int.Parse throw, which ends the load but keeps the
				// bindings already applied.
				Keys key = (Keys) int.Parse(keyString);

				// Ids with no matching menu item are traced and skipped.
				if(!command2items.Contains(command)) {
					Trace.WriteLine("unknown commant id " + command);
					continue;
				}

				ToolStripMenuItem item = (ToolStripMenuItem) command2items[command];
				item.ShortcutKeys = key;
			}
		}

		private static void collectCommands(ToolStrip toolStrip, Hashtable command2items) {
			foreach(ToolStripItem item in toolStrip.Items) {
				collectCommands(item, command2items);
			}
		}

		private static void collectCommands(ToolStripItem item, Hashtable command2items) {
			// Only menu items are collected and descended into; separators and other item kinds
			// are ignored.
			if(item is ToolStripMenuItem) {
				ToolStripMenuItem menuItem = (ToolStripMenuItem) item;

				if(menuItem.Tag != null && menuItem.Tag is string && !command2items.Contains(menuItem.Tag)) {
					command2items.Add(menuItem.Tag, menuItem);
				}
				
				foreach(ToolStripItem subItem in menuItem.DropDownItems) {
					collectCommands(subItem, command2items);
				}
			} 
		}

	}
}
