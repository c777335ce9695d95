/*
 * Finds the element type of a non-generic IEnumerable by reflection on its runtime type,
 * unwrapping Nullable<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CymeVel.Droid.Utils
{
	/// <summary>
	/// <seealso href="https://stackoverflow.com/questions/909541/is-there-a-simple-way-to-get-type-t-from-ienumerablet-in-c/909571"/>
	/// </summary>
	public static class EnumerableExtensions
	{
		public static Type GetBaseTypeOfEnumerable(this IEnumerable enumerable)
		{
			Type innerType = null;
			if (enumerable != null)
			{
				// Takes the first IEnumerable<T> among the interfaces; example: List<int?> gives
				// int?, unwrapped to int, while null or an ArrayList gives null.
				var ienumerable = enumerable.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
				if (ienumerable != null)
				{
					var type = ienumerable.GetGenericArguments()[0];
					innerType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) ? type.GetGenericArguments()[0] : type;
				}
			}
			return innerType;
		}
	}
}
