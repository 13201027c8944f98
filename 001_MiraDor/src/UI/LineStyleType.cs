namespace MiraDor.UI
{
    /// <summary>
    /// The line styles that DrawLine draws in. Each one but LEVEL_LINE is a subcategory of Lines
    /// named in DrawLine.Draw; LEVEL_LINE uses Revit's own thin lines.
    /// </summary>
    enum LineStyleType
    {
        LEVEL_LINE,
        E_POWER_LINE,
        E_SIGNAL_LINE,
        E_TEL_LINE,
        E_BROADCAST_LINE,
        E_MAINPOWER_LINE,
        E_MAINSIGNAL_LINE,
        E_MAINTEL_LINE,
        E_MAINBROADCAST_LINE,
        E_H_BLOCK_LINE,
        E_H_BUS_LINE,
        E_H_INLET_LINE,
        E_H_OUTLET_LINE,
        E_H_PANEL_LINE,
        E_V_GRID_LINE,
        E_V_BUS_LINE,
        E_V_INLET_LINE,
        E_V_OUTLET_LINE,
        E_V_PANEL_LINE,
        E_V_ANNOTATION_LINE,
        E_V_ELC_LINE,
    }
}
