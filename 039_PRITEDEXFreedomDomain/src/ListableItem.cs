/*
 * Mutable list entry with a fixed integer ID, text, a boolean state and optional additional text;
 * the shorter constructors chain to the full one.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
	public class ListableItem : IListableItem
	{
		#region Variables declaration

		private int _id;
		private bool _state;
		private string _text;
		private string _additionalText;

		#endregion

		#region Constructor

		/// <summary>
		/// Text-only entries start with state false and state-only entries get empty text;
		/// AdditionalText is null until set.
		/// </summary>
		public ListableItem(int id, string text)
			: this(id, text, false)
		{
		}

		public ListableItem(int id, bool state)
			: this(id, string.Empty, state)
		{
		}
		
		public ListableItem(int id, string text, bool state)
		{
			this._id = id;
			this._state = state;
			this._text = text;
		}

		#endregion

		#region Property declaration
		public int Id
		{
			get { return _id; }
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public bool State
		{
			get { return _state; }
			set { _state = value; }
		}

		public string AdditionalText
		{
			get { return _additionalText; }
			set { _additionalText = value; }
		}
		#endregion
	}
}
