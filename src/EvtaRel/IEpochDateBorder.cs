/*
 * Exposes two settings: a UseUTC flag and a BorderTime TimeSpan.
 */
using System;

namespace EvtaRel {
    public interface IEpochDateBorder {
        bool UseUTC { get; }
        TimeSpan BorderTime { get; }
    }
}
