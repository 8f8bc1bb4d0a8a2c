/*
 * A marker property attribute with no data that only tags fields.
 */
using UnityEngine;

namespace Project.Utility.Attributes
{
    public class GreyOut : PropertyAttribute
    {
        public GreyOut()
        {
        }
    }
}
