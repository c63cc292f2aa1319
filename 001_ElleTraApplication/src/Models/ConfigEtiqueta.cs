/*
 * Holds the layout settings for a label sheet: four margins, horizontal and vertical spacing, a
 * default 2-by-10 grid, and barcode and line heights.
 */
namespace ElleTra.Application.Models;

public class ConfigEtiqueta
{
    public int margemEsq { get; set; } = 7;
    public int margemSup { get; set; } = 15;
    public int margemDir { get; set; } = 7;
    public int margemInf { get; set; } = 15;
    public int espacadorH { get; set; } = 2;
    public int espacadorV { get; set; } = 2;
    public int colunas { get; set; } = 2;
    public int linhas { get; set; } = 10;
    public int alturaCodBarras { get; set; } = 12;
    public int alturaLinha { get; set; } = 15;
}
