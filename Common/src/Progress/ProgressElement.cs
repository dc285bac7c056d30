/*
 * Pairs a progress object with its weight and rejects a null object or a factor below 1, so every
 * stored element is valid and immutable.
 */
namespace Common.Progress
{
    using System;

    public class ProgressElement
    {
        public const int MinFactor = 1;

        public int Factor { get; }

        public IProgressObject Object { get; }

        public ProgressElement(IProgressObject obj, int factor = MinFactor)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Zero and negative weights are refused; the default weight is MinFactor.
            if (factor < MinFactor)
            {
                throw new ArgumentOutOfRangeException(nameof(factor), $"The factor must be greater than or equal to {MinFactor}");
            }

            this.Object = obj;
            this.Factor = factor;
        }
    }
}
