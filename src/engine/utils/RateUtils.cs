using UnityEngine;

namespace engine.utils
{
	public static class RateUtils
	{
		// True with the chance hit out of total.
		public static bool IsHitProbability(int hit, int total)
		{
			return Random.Range(0, total) < hit;
		}

		// One of values, each picked with the weight at the same index of rates.
		public static int RateRandom(int[] rates, int[] values)
		{
			int sum = 0;
			for (int i = 0; i < rates.Length; i++)
			{
				sum += rates[i];
			}
			int n = Random.Range(0, sum);
			for (int i = 0; i < rates.Length; i++)
			{
				n -= rates[i];
				if (n < 0)
				{
					return values[i];
				}
			}
			return values[values.Length - 1];
		}
	}
}
