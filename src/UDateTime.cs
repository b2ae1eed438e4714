/*
 * Wraps a DateTime so Unity can serialize it, saving it as text in _dateTime before serialization
 * and parsing it back afterwards. Implicit conversions let it stand in for DateTime in code. When
 * the stored text does not parse, TryParse leaves dateTime at DateTime.MinValue.
 */
using UnityEngine;
using System;
using System.Globalization;

// HOW TO USE:
// This script is serializable, so to use it, create a public or [SerializeField] private to this class.
// It will then show up in the inspector as a text field with the date.
// If you are using scritable objects, it will show up as a text field
// which you must expand (with the arrow) to see the fields that make up the date.
[Serializable]
public class UDateTime : ISerializationCallbackReceiver
{
	[HideInInspector]
	public DateTime dateTime;

	[HideInInspector]
	[SerializeField]
	private string _dateTime;

	public static implicit operator DateTime(UDateTime udt)
	{
		return udt.dateTime;
	}

	public static implicit operator UDateTime(DateTime dt)
	{
		UDateTime udt = new UDateTime();
		udt.dateTime = dt;

		return udt;
	}

	public void OnAfterDeserialize()
	{
		DateTime.TryParse(_dateTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime);
	}

	public void OnBeforeSerialize()
	{
		_dateTime = dateTime.ToString("o", CultureInfo.InvariantCulture);
	}
}
