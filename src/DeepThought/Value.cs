/*
 * Holds one value of one kind at a time (text, number, boolean or a reference to a neuron) and
 * converts between kinds on read, so any value can be read as text, number or bool. Each setter
 * switches the kind and calls changed, which first reports to the owning neuron's onValueChanged
 * and then messages each live observer. Values made by the constructors report nothing until first
 * set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DeepThought
{
	// A neuron's value: a number, a text, a bool or a reference to another neuron.
	public class Value
	{
		#region Enums
		internal enum Kind
		{
			Text,
			Number,
			Boolean,
			Reference
		}
		#endregion

		#region Constants
		public const string VALUE_CHANGED_STRING = "valueChanged";
		public const string REFERENCE_STRING = "reference";
		#endregion

		#region Private Variables
		private Neuron _owner;
		/// <summary>
		/// Only the field that matches _kind counts; the others may keep stale content from an
		/// earlier kind.
		/// </summary>
		private Kind _kind = Kind.Text;
		private string _text;
		private double _number;
		private bool _boolean;
		private Neuron _reference;
		private List<Neuron> _observers;
		#endregion

		#region Constructors
		public Value(Neuron owner, string text)
		{
			_owner = owner;
			_text = text;
		}

		internal Value(Neuron owner, Neuron reference)
		{
			_owner = owner;
			_kind = Kind.Reference;
			_reference = reference;
		}
		#endregion

		#region Properties
		public string String
		{
			get { return getText(); }
		}

		public int Int
		{
			// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
			get { return (int)getDouble(); }
			set { setDouble(value); }
		}

		internal Neuron owner
		{
			get { return _owner; }
		}

		internal Kind kind
		{
			get { return _kind; }
		}
		#endregion

		#region Public Methods
		public float getNumber()
		{
			return (float)getDouble();
		}

		public void setNumber(float value)
		{
			setDouble(value);
		}

		public string getText()
		{
			switch (_kind)
			{
				case Kind.Number:
					return formatNumber(_number);

				case Kind.Boolean:
					return _boolean ? "true" : "false";

				case Kind.Reference:
					return _reference == null ? null : _reference.getPath();

				default:
					return _text;
			}
		}

		public void setText(string value)
		{
			_kind = Kind.Text;
			_text = value;
			changed();
		}

		public bool getBoolean()
		{
			switch (_kind)
			{
				case Kind.Boolean:
					return _boolean;

				case Kind.Number:
					return _number != 0;

				case Kind.Reference:
					return _reference != null;

				default:
					if (_text == null)
					{
						return false;
					}
					// Text is true when it says "true" in any case or parses to a nonzero number:
					// "TRUE" and "2" are true; "0.0", "yes" and "" are false.
					string text = _text.Trim();
					if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
					double number;
					return tryParse(text, out number) && number != 0;
			}
		}

		// Copies the content and its kind from source into this value.
		public void copyWithType(Value source)
		{
			if (source == null)
			{
				return;
			}
			// Every field is copied, so the kind carries over exactly, including a shared
			// reference; observers stay with this value and one change is reported.
			_kind = source._kind;
			_text = source._text;
			_number = source._number;
			_boolean = source._boolean;
			_reference = source._reference;
			changed();
		}

		public Neuron getNeuron()
		{
			return _kind == Kind.Reference ? _reference : null;
		}

		// The observer gets a "valueChanged" message, whose child "reference" refers to the changed neuron.
		public void addObserver(Neuron observer)
		{
			if (observer == null)
			{
				return;
			}
			if (_observers == null)
			{
				_observers = new List<Neuron>();
			}
			// An observer is kept once, however often it registers.
			if (!_observers.Contains(observer))
			{
				_observers.Add(observer);
			}
		}
		#endregion

		#region Internal Methods
		internal void setBoolean(bool value)
		{
			_kind = Kind.Boolean;
			_boolean = value;
			changed();
		}

		// Sets the value from text, keeping its kind where the text fits it (used by merge).
		internal void assign(string text)
		{
			double number;
			// A Number given "7" stays the number 7 but given "seven" becomes text; a Boolean
			// keeps its kind only for exact lowercase "true" or "false" after trimming.
			if (_kind == Kind.Number && text != null && tryParse(text.Trim(), out number))
			{
				setDouble(number);
			}
			else if (_kind == Kind.Boolean && text != null && (text.Trim() == "true" || text.Trim() == "false"))
			{
				setBoolean(text.Trim() == "true");
			}
			else
			{
				setText(text);
			}
		}

		internal void release()
		{
			// After release, changes reach neither the owner nor observers.
			_observers = null;
			_owner = null;
		}

		internal static string formatNumber(double number)
		{
			// Whole numbers below 1e15 in size print as integers, so 3.0 gives "3"; others go
			// through float and print at float precision, e.g. 0.1 gives "0.1".
			if (number == Math.Floor(number) && Math.Abs(number) < 1e15)
			{
				return ((long)number).ToString(CultureInfo.InvariantCulture);
			}
			return ((float)number).ToString(CultureInfo.InvariantCulture);
		}
		#endregion

		#region Private Methods
		private double getDouble()
		{
			switch (_kind)
			{
				case Kind.Number:
					return _number;

				case Kind.Boolean:
					return _boolean ? 1 : 0;

				case Kind.Reference:
					return 0;

				default:
					double number;
					// Invariant culture with NumberStyles.Float: "1.5" and "1e3" parse, "1,5" does
					// not and reads as 0; "true" in any case reads as 1.
					if (_text != null && tryParse(_text.Trim(), out number))
					{
						return number;
					}
					if (_text != null && string.Equals(_text.Trim(), "true", StringComparison.OrdinalIgnoreCase))
					{
						return 1;
					}
					return 0;
			}
		}

		private void setDouble(double value)
		{
			_kind = Kind.Number;
			_number = value;
			changed();
		}

		private static bool tryParse(string text, out double number)
		{
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		private void changed()
		{
			if (_owner != null)
			{
				// References are reported with kind "Value"; the other kinds report their enum
				// name: "Text", "Number" or "Boolean".
				_owner.onValueChanged(_kind == Kind.Reference ? "Value" : _kind.ToString());
			}

			if (_observers == null)
			{
				return;
			}

			// Dead observers are pruned first, and the loop runs on a copy, so handlers may change
			// the observer list.
			_observers.RemoveAll(observer => !observer.Alive);
			foreach (Neuron observer in _observers.ToArray())
			{
				// Each observer gets its own message; the reference Value is set directly, so
				// building the message reports no change.
				Neuron messageItem = Extensions.CreateMessage(VALUE_CHANGED_STRING, null);
				Neuron reference = new Neuron(messageItem, new CreationParameters(REFERENCE_STRING, null, null));
				reference.setValueObject(new Value(reference, _owner));
				observer.message(messageItem);
			}
		}
		#endregion
	}
}
