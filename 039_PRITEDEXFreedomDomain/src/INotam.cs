/*
 * Enumerations that classify a NOTAM by series, type, scope, traffic, purpose and Q-code, the
 * INOTAM read model that carries them, and NOTAMSettings, whose members are named after four of
 * those classifications. The classification enums other than the series are [Flags] with
 * power-of-two values, so one NOTAM can hold several members of each at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// This enum is not [Flags]: None is 0 and A to Z take 1 to 26 in order, so a letter's place in
    /// the alphabet is its value, for example C is 3.
    /// </summary>
    public enum NOTAMSeries
    {
        None,

                A = 1,
                B,
                C,
                D,
                E,
                F,
                G,
                H,
                I,
                J,
                K,
                L,
                M,
                N,
                O,
                P,
                Q,
                R,
                S,
                T,
                U,
                V,
                W,
                X,
                Y,
                Z
    }

    [Flags]
    public enum NOTAMType
    {
        /// <summary>
        /// The values are powers of two, so members combine: N | C is 1 + 4 = 5, tested with
        /// HasFlag or a bitwise and.
        /// </summary>
        N = 1,
        R = 2,
        C = 4,
        S = 8,
        NavigationWarning = 16,
        Allocation = 32,
        Gunnery = 64,
        Civil = 128,
        Accumulated = 256
    }

    [Flags]
    public enum NOTAMScope
    {
        A = 1,
        E = 2,
        W = 4,
        AE = 8,
        AW = 16,
        K = 32,
        FIR = 64,
        Local = 128,
        Military = 256,
        Airway = 512,
        Airspace = 1024,
        Obstacle = 2048,
        Navigation = 4096,
        Switch = 8192
    }

    [Flags]
    public enum NOTAMTraffic
    {
        I = 1,
        V = 2,
        IV = 4,
        K = 8,
        Military = 16,
        VisualUnknown = 32,
        Nav = 64,
        Hui = 128
    }

    [Flags]
    public enum NOTAMPurpose
    {
        N = 0x1,
        NB = 0x2,
        BO = 0x4,
        M = 0x8,
        K = 0x10,
        NBO = 0x20,
        B = 0x40,
        Operational = 0x80,
        Obstructions = 0x100,
        Navigation = 0x200,
        Communications = 0x400,
        Information = 0x800,
        CoordinationRequired = 0x1000,
        InformationAttachedInBody = 0x2000,
        NotationApplicableInPrecedingMetLocation = 0x4000,
        NotationApplicableInSucceedingMetLocation = 0x8000,
        CrosstrackingReceivedFromAnotherAirport = 0x10000
    }

    [Flags]
    public enum NOTAMQCode
    {
        /// <summary>
        /// The single-letter members carry DescriptionAttribute text that can be read through
        /// System.ComponentModel reflection; the Q-prefixed members from 16384 upward have none.
        /// </summary>
        [Description("Airspace Organisation")]
        A = 1,
        [Description("Communications and Radar Facilities")]
        C = 2,
        [Description("Facilities")]
        F = 4,
        [Description("Instrument and Microwave Landing Systems")]
        I = 8,
        [Description("Lighting Facilities")]
        L = 16,
        [Description("Movement & Landing Area")]
        M = 32,
        [Description("Navigation Facilities")]
        N = 64,
        [Description("Other")]
        O = 128,
        [Description("Procedures")]
        P = 256,
        [Description("Restrictions")]
        R = 512,
        [Description("Services")]
        S = 1024,
        [Description("Warnings")]
        W = 2048,
        [Description("Global Navigation Satellite System")]
        G = 4096,
        [Description("Plain Language")]
        X = 8192,
        QMNXX = 16384,
        QMUXX = 32768,
        QMXXX = 65536,
        QSAXX = 131072,
        QSTXX = 262144,
        QSXXX = 524288,
        QWEXX = 1048576,
        QWUXX = 2097152,
        QWPXX = 4194304,
        QWELW = 8388608,
        QWMLW = 16777216,
        /// <summary>
        /// The largest value, 33554432, is 2 to the power 25 and fits well within int.
        /// </summary>
        QWXLW = 33554432,
    }

    public interface INOTAM
    {
        int Id { get; }
        string NOF { get; }
        NOTAMSeries Series { get; }
        int Number { get; }
        byte Year { get; }
        string NotamId { get; }
        NOTAMType Type { get; }
        string FIR { get; }
        string Code { get; }
        NOTAMTraffic Traffic { get; }
        NOTAMPurpose Purpose { get; }
        NOTAMScope Scope { get; }
        string Location { get; }
        DateTime From { get; }
        DateTime To { get; }
        Distance Top { get; }
        Distance Bottom { get; }
        string Description { get; }
        /// <summary>
        /// Read is the only settable member; every other property is read-only.
        /// </summary>
        bool Read { get; set; }
        IList<IAirspacePoint> Points { get; }
        /// <summary>
        /// The cancel fields are nullable, so each one can be absent.
        /// </summary>
        NOTAMSeries? CancelSeries { get; }
        int? CancelNumber { get; }
        byte? CancelYear { get; }
        int Radius { get; }
    }

    public enum NOTAMSettings
    {
        /// <summary>
        /// Numbering starts at 1, so a zero or default NOTAMSettings matches no member.
        /// </summary>
        Scope = 1,
        Purpose,
        Traffic,
        QCode
    }

}
