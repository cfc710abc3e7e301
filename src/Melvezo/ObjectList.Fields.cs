/*
 * Field part of ObjectList: a public list of UnityEngine objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public partial class ObjectList
    {
        public List<Object> Objects;
    }
}
