/*
 * Serializable data accessor kinds: a field, a collection's length or a collection item.
 */
using System;

[Serializable]
public enum DataAccessorType
{
	Field,
	CollectionLength,
	CollectionItem
}
