/*
 * Login credentials where data annotations require Email and PasswordHash, while PasswordHashMD5
 * is optional.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace ElleTra.Application.Models.Requests.Identity;

public class TokenRequest
{
    [Required]
    public string Email { get; set; }

    [Required]
    public string PasswordHash { get; set; }

    public string PasswordHashMD5 { get; set; }
}
