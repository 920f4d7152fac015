namespace Prisaro.Type
{
	/// <summary>
	/// A price in the game's two currencies, and in real money as the store gives it.
	/// </summary>
	public class Price
	{
		public int softCurrency;
		public int hardCurrency;
		public float realCurrency;
		public string formattedRealCurrency;

		public Price(int softCurrency, int hardCurrency)
		{
			this.softCurrency = softCurrency;
			this.hardCurrency = hardCurrency;
		}
	}
}
