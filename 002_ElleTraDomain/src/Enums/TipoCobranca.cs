/*
 * Charge channels by bank and method, with explicit values 0 to 6.
 */
namespace ElleTra.Domain.Enums;

public enum TipoCobranca
{
    BradescoBoleto = 0,
    BradescoPix = 1,
    EfiPix = 2,
    EfiBolix = 3,     // boleto EFI + PIX
    EfiBoleto = 4,
    SicoobApiBoleto = 5,
    SicoobPix = 6
}
