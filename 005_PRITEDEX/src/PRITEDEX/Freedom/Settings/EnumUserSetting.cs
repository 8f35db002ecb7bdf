/*
 * Presents an enum settings property as a choice among its members, held in an EnumWrapper that an
 * EnumAllowedValues mask can narrow. A flag enum not marked IgnoreFlags is held as one combined
 * wrapper. Any other enum selects the matching option, or the first option when none matches.
 * Setting Value writes the member's number back through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Garvelin.Components.Common;
using PRITEDEX.Freedom.Domain;
using EnumWrapper=PRITEDEX.Freedom.Domain.EnumWrapper;

namespace PRITEDEX.Freedom.Settings
{
	public class EnumUserSetting : UserSetting
	{
		public bool IsFlagEnum;

		public PropertyInfo EnumInfo;

		public EnumUserSetting([NotNull]SettingsBase settings,[NotNull]PropertyInfo propertyInfo) : base(settings, propertyInfo)
		{
			if(!propertyInfo.PropertyType.IsEnum)
				throw new NotImplementedException("Only enum options supported.");

			// A Flags enum that also carries IgnoreFlags is handled like an ordinary single-choice
			// enum.
			IsFlagEnum = propertyInfo.PropertyType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0 
				&& propertyInfo.PropertyType.GetCustomAttributes(typeof(IgnoreFlagsAttribute), true).Length == 0;

			EnumInfo = propertyInfo;

			Options = new EnumWrapper(propertyInfo.PropertyType, true);

			var allowed = Garvelin.Components.Common.Extensions.CollectionExtensions.First(propertyInfo.GetCustomAttributes(typeof(EnumAllowedValuesAttribute), true)) as EnumAllowedValuesAttribute;

			if(allowed != null)
			{
				// Keeps a member only if it has no bits outside the mask. Example: with mask 5,
				// the values 1, 4 and 5 stay, 2 goes, and a member valued 0 always stays.
				var newValues = Options.Where(option => (option.Value & allowed.AllowedValues) == option.Value).ToList();

				Options.Clear();
				Options.AddRange(newValues);
			}

			// Unboxing to int requires an enum whose underlying type is int.
			var value = (int)propertyInfo.GetValue(settings, null);

			// if its a flag enum, wrap it
			if(IsFlagEnum)
			{
				_value = new EnumFieldWrapper(propertyInfo.PropertyType.Name, value, true);
				return;
			}

			// else find the enum
			var index = -1;

			for(var i = 0; i < Options.Count; i++)
			{
				if(Options[i].Equals(value))
				{
					index = i;
					break;
				}
			}

			// A stored number that no remaining option matches, such as one the mask removed,
			// falls back to the first option.
			if(index < 0) index = 0;

			_value = Options[index];
		}

		[NotNull]
		private EnumFieldWrapper _value;

		[NotNull]
		public EnumFieldWrapper Value
		{
			get
			{
				return _value;
			}

			set
			{
				// Stores the chosen wrapper and writes its numeric Value to the property.
				// ValueText later reads Name from this same wrapper.
				_value = value;
				SetSetting(value.Value);
			}
		}

		public override string ValueText
		{
			get { return Value.Name; }
		}

		/// <summary>
		/// The filtering and the initial lookup run only once, in the constructor, on the list it
		/// builds.
		/// </summary>
		public EnumWrapper Options { get; set; }
	}

}
