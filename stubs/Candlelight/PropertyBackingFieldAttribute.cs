// Replacement of Candlelight's PropertyBackingField attribute, not that product: it only marks a serialized field
// as backing a property (the editor drawer it drives does not exist here).
using System;

namespace Candlelight
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PropertyBackingFieldAttribute : Attribute
	{
		public PropertyBackingFieldAttribute(string propertyName) { }
	}
}
