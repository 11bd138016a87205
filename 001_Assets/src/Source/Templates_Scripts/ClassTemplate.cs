/*
 * Plain class skeleton holding only a log-prefix constant.
 */
namespace Our
{
    using UnityEngine;

    public class ClassTemplate
    {
        private const string TAG = "ClassTemplate: ";
    }    
}
