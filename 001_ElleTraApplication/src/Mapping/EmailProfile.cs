/*
 * Turns a send-mail request into a MailMessage. It wraps the sender string in a MailAddress and
 * copies the subject, the body and the HTML flag.
 */
using AutoMapper;
using ElleTra.Application.Models.Requests;
using System.Net.Mail;


namespace ElleTra.Application.Mapping
{
    public class EmailProfile : Profile
    {
        public EmailProfile()
        {
            // The MailAddress constructor throws on a null, empty or malformed From.
            CreateMap<SendMailModel, MailMessage>()
                .ForMember(dest => dest.From, opt => opt.MapFrom(src => new MailAddress(src.From)))
                .ForMember(dest => dest.Subject, opt => opt.MapFrom(src => src.Subject))
                .ForMember(dest => dest.Body, opt => opt.MapFrom(src => src.Body))
                .ForMember(dest => dest.IsBodyHtml, opt => opt.MapFrom(src => src.IsHtmlMail))
                .ReverseMap();
        }
    }
}
