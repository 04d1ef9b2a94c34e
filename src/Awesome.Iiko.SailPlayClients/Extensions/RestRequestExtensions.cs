/*
 * Adds parameters to a RestRequest, skipping null values and converting non-string values into
 * text. The object overload acts as the dispatcher: it routes strings, dates and Gender to their
 * typed overloads and serializes anything else with Json.NET.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace Awesome.Iiko.SailPlayClients.Extensions;

public static class RestRequestExtensions
{
	private const string DateStringFormat = "yyyy-MM-dd";

	public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, string value)
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		if (value == null)
			return request;

		return request.AddParameter(name, value);
	}

	public static RestRequest AddParameterIfNotNull<TKey>(this RestRequest request, KeyValuePair<TKey, object> valuePair)
		where TKey : Enum
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		// The parameter name comes from the enum key's GetParamName. The value goes through the
		// object overload below.
		return AddParameterIfNotNull(request, valuePair.Key.GetParamName(), valuePair.Value);
	}

	public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, object value)
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		if (value == null)
			return request;

		if (value is string val)
			return AddParameterIfNotNull(request, name, val);

		if (value is DateTime dateTime)
			return AddParameterIfNotNull(request, name, dateTime);

		if (value is DateTimeOffset dateTimeOffset)
			return AddParameterIfNotNull(request, name, dateTimeOffset);

		if (value is Gender gender)
			return AddParameterIfNotNull(request, name, gender);

		// Fallback for other types: an int 5 becomes "5", true becomes "true", and a list becomes
		// a JSON array.
		return AddParameterIfNotNull(request, name, JsonConvert.SerializeObject(value));
	}

	public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, DateTime value)
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		// Only the date part is sent; the time of day is dropped, and in the DateTimeOffset
		// overload the offset is dropped too.
		return request.AddParameter(name, value.ToString(DateStringFormat));
	}

	public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, DateTimeOffset value)
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		return request.AddParameter(name, value.ToString(DateStringFormat));
	}

	public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, Gender value)
	{
		if (request == null)
			throw new ArgumentNullException(nameof(request));

		// Gender.None adds nothing; any other value is sent as its underlying integer.
		return value != Gender.None ? request.AddParameter(name, ((int) value).ToString()) : request;
	}
}
