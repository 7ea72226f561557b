using UnityEngine;

namespace JalreTor.Save
{
    /// <summary>
    /// An amount of one currency. GameController keeps the gold one under "gold".
    /// </summary>
    public class CurrencySave : ISave
    {
        [SerializeField] private int amount;

        public int Amount => amount;

        public void Deposit(int depositAmount)
        {
            amount += depositAmount;
        }

        /// <summary>
        /// Nothing to prepare, because the amount is a serialized field written as it stands.
        /// </summary>
        public void Flush() { }
    }
}
