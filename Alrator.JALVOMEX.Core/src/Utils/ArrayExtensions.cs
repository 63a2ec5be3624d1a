namespace Alrator.JALVOMEX.Core.Utils
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Fills array to the desired size
        /// </summary>
        /// <typeparam name="T"> Array item type </typeparam>
        /// <param name="array"> Array to fill </param>
        /// <param name="finalCount"> Desired output lenght </param>
        /// <returns>Filled array</returns>
        public static T[] ExtendArray<T>(T[] array, int finalCount)
        {
            // A null array, or one that is already long enough, is returned as it is, never
            // shortened.
            if (array == null || array.Length >= finalCount)
            {
                return array;
            }

            // Example: a 3 byte array with finalCount 5 gives the 3 bytes plus two zero bytes.
            var list = new List<T>(array);
            for (var i = 0; i < (finalCount - array.Length); i++)
            {
                list.Add(default);
            }

            return list.ToArray();
        }
    }
}
