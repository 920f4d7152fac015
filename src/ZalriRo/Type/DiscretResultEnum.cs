/*
 * Five ordered rating levels, MM lowest to PP highest, assigned by the performance properties.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalriRo.Model;

namespace ZalriRo.Type
{
    public enum DiscretResultEnum
    {
        MM, M, E, P, PP
    }
}
