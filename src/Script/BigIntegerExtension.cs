/*
 * Formats a BigInteger with two decimals and one unit per three digits: K, M, B, T, then the
 * two-letter units aa, ab and onward.
 */
using System.Numerics;

public static class BigIntegerExtension
{
	static readonly string[] _units = { "", "K", "M", "B", "T" };

	//1234 -> 1.23K, 이후 M, B, T, aa, ab ... zz
	public static string ToUnitString(this BigInteger value)
	{
		string digits = value.ToString();
		int group = (digits.Length - 1) / 3;
		if(group == 0){
			return digits;
		}
		string unit;
		if(group < _units.Length){
			unit = _units[group];
		}else{
			int index = group - _units.Length;
			unit = string.Concat((char)('a' + index / 26), (char)('a' + index % 26));
		}
		// For 1234567: 7 digits, group 2, head 1, giving "1.23M". The decimals are truncated, not
		// rounded.
		int head = digits.Length - group * 3;
		return digits.Substring(0, head) + "." + digits.Substring(head, 2) + unit;
	}
}
