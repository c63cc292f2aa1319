/*
 * Generation data sources with explicit values, so Manual is 2 despite its position.
 */
namespace ElleTra.Domain.Enums;

public enum ModoDadoGeracao
{
    ImportadoArquivoConta = 0,
    ImportadoAqruivoGD = 1,
    ImportadoAqruivoGD27Col = 3,
    Manual = 2,
    Encargos = 4
}
