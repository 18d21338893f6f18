/*
 * Empty subclass of QSButtonBase; all of its behavior comes from that base.
 */
using UnityEngine;

namespace peltavik.helper
{
    public class QSButtonListElement : QSButtonBase
    {

    }
}
