/*
 * Adds two double arrays element by element into a new array as long as the longer one, treating
 * the missing positions of the shorter array as zero; neither argument is modified.
 */
using System;

namespace Velsarix.Advanced.MathLibrary
{
    public static class ArrayFunctions
    {
        public static double[] Add(this double[] input, double[] array)
        {
            double[] result = null;

            int sizeInput = input.Length;
            int sizeArray = array.Length;

            int resultLength, element;

            if (sizeInput >= sizeArray)
            {
                resultLength = sizeInput;

                result = new double[resultLength];

                // Copying the shorter array first leaves zeros past its end, so the loop can add
                // the longer array across every index; {1,2,3}.Add({10,20}) gives {11,22,3}.
                Array.Copy(array, result, sizeArray);

                for (element = 0; element < resultLength; element++)
                {
                    result[element] += input[element];
                }
            }
            else
            {
                resultLength = sizeArray;

                result = new double[resultLength];

                Array.Copy(input, result, sizeInput);

                for (element = 0; element < resultLength; element++)
                {
                    result[element] += array[element];
                }
            }

            return result;
        }
    }
}
