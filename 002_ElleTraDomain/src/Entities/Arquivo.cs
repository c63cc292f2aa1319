/*
 * Holds a named file's raw bytes, with an optional creation time and a required modification time.
 */
namespace ElleTra.Domain.Entities;

public class Arquivo
{
    public int Id { get; set; }

    public string Nome { get; set; }

    public byte[] Bytes { get; set; }

    public DateTime? CriadoEm { get; set; }

    public DateTime ModificadoEm { get; set; }
}
