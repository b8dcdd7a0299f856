/*
 * Reflected member record: its MemberInfo, a field flag and the member type.
 */
using System.Reflection;
using System;

namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}
}
