using System.Globalization;

namespace Dig
{
    public static class Utils
    {
        /// <summary>
        /// Thousands and millions are shortened to one decimal: 1500 reads "1.5K".
        /// </summary>
        public static string goldStringOf(int gold)
        {
            if (gold >= 1000000)
            {
                return (gold / 1000000f).ToString("0.#", CultureInfo.InvariantCulture) + "M";
            }

            if (gold >= 1000)
            {
                return (gold / 1000f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
            }

            return gold.ToString();
        }
    }
}
