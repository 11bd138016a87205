/*
 * Property attribute that stores the string arguments it is given in items.
 */
namespace Our
{
    using UnityEngine;

    public class PopUpAttribute : PropertyAttribute
    {
        public string[] items;

        public PopUpAttribute(params string[] args)
        {
            this.items = args;
        }
    }
}
