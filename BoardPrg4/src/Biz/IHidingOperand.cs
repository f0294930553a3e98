/*
 * Supplies a double value and an event signalling that it was modified.
 */
using System;

namespace BoardPrg4.Biz {
    public interface IHidingOperand {
        double getValue();
        event EventHandler onHidingModifiedEventHandler;
    }
}
