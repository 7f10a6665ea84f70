// Replacement of Candlelight's PropertyBackingField attribute, not that product: it only names the property a
// serialized field backs (the editor drawer it drives does not exist here).
using System;

namespace Candlelight
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PropertyBackingFieldAttribute : Attribute
	{
		public PropertyBackingFieldAttribute(string propertyName) { PropertyName = propertyName; }

		public string PropertyName { get; private set; }
	}
}
