namespace tallenor
{
	using System.Windows.Forms;

	// a text box whose key presses pass its Validator
	public class TalleNorTextBox : TextBox
	{
		private TalleNorValueValidator m_Validator = null;

		public TalleNorValueValidator Validator
		{
			set
			{
				m_Validator = value;
			}
			get
			{
				return m_Validator;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Control characters such as Backspace skip the check, so text can always be deleted.
			if(m_Validator != null && !char.IsControl(e.KeyChar))
			{
				// the text as the key would leave it
				string val = Text.Substring(0, SelectionStart) + e.KeyChar + Text.Substring(SelectionStart + SelectionLength);
				// The key is refused unless the validator returns the candidate text unchanged.
				if(m_Validator.ValidateValue(val) != val)
					e.Handled = true;
			}
			base.OnKeyPress(e);
		}

		// Mono: a click right of the text can leave the caret past its end (the billing day's box), and a key then throws
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(SelectionStart > Text.Length)
			{
				SelectionStart = Text.Length;
			}
			base.OnMouseUp(e);
		}
	}
}
