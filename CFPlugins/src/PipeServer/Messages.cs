/*
 * Message codes as uint values numbered implicitly from 0 in declaration order, so WindowCreate is
 * 0 and AddressesPopulated is 22.
 */
namespace PipeServer {
    public enum Messages: uint {
        WindowCreate ,
        TranslateMessage,
        TrackPopupMenuEx,
        NMEA_Status,
        NMEA_Time,
        NMEA_Position,
        NMEA_Movement,
        NMEA_SatStatus,
        NMEA_PositionPrecision,
        BitBlt,
        TraceRouteMessageBox,
        RouteTraced,
        RoutePosition,
        NextManeuvre,
        PvorotNumBlocks,
        ConnectionEvent,
        JamsLoaded,
        SearchString,
        CalibrateSearch,
        RouteCancel,
        /// <summary>
        /// Inserting or reordering a member changes the numeric value of every member after it.
        /// </summary>
        AddressesCleared,
        AddressesItem,
        AddressesPopulated
    };
}
