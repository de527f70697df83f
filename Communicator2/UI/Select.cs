using System;
using System.Drawing;
using System.Windows.Forms;

namespace Communicator2.UI
{
	/// <summary>
	/// A drop-down list of options, each with the value kept in the document and the text shown.
	/// </summary>
	public class Select : ComboBox, IControlLayoutInformation
	{
		public Select()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public void setOptionByValue(string value)
		{
			foreach (object item in Items)
			{
				ComboBoxOption option = item as ComboBoxOption;
				if (option != null && option.value == value)
				{
					SelectedItem = item;
					return;
				}
			}
			// A value that no option has is shown as an option of its own, so that saving keeps it.
			SelectedIndex = Items.Add(new ComboBoxOption(value, value));
		}

		public string getOptionValue()
		{
			ComboBoxOption option = SelectedItem as ComboBoxOption;
			return option == null ? "" : option.value;
		}

		Size IControlLayoutInformation.getPreferredSize()
		{
			// Width 1 leaves the width to the layout, as for TextBox.
			return new Size(1, this.PreferredHeight);
		}

		void IControlLayoutInformation.myInitLayout()
		{}
	}

	public class ComboBoxOption
	{
		public readonly string value;
		public readonly string text;

		public ComboBoxOption(string value, string text)
		{
			this.value = value;
			this.text = text;
		}

		public override string ToString()
		{
			return text;
		}
	}
}
