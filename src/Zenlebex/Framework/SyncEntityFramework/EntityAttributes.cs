/*
 * Attributes that tag fields and methods with a byte ID; the field attribute also carries a Delta
 * object value.
 */
using System;

namespace Zenlebex.Framework.SyncEntityFramework
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EntityPropAttribute : Attribute
	{
		public byte ID;
		public object Delta;
		public EntityPropAttribute()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class EntityRPCAttribute : Attribute
	{
		public byte ID;
		public EntityRPCAttribute()
		{
		}
	}
}
