// Stand-in for the Board2 back end: contact requests and the site's dynamic meta, in memory.
using System.ComponentModel.DataAnnotations;
using Board2.Shared.Dto;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Core.Models.Range;

namespace Board2.Server.Content;

public class ContactService(Store store, Session session, IHttpContextAccessor http) : IContactService
{
    /// <summary>Keeps the message with its sender: the signed-in user (none for a guest) and the address it came from.</summary>
    public Task Submit(ContactUsDtoRequest request)
    {
        var errors = new List<ValidationResult>();
        if (!Validator.TryValidateObject(request, new ValidationContext(request), errors, true))
            throw Session.Refuse(errors[0].ErrorMessage ?? "Invalid request");
        var user = session.Account?.User;
        lock (store.Lock)
            store.ContactRequests.Add(new ContactRequest
            {
                Id = store.NextId(),
                UserId = user?.Id,
                User = user,
                Email = request.Email.Trim(),
                Subject = request.Subject.Trim(),
                Message = request.Message,
                Ip = http.HttpContext?.Connection.RemoteIpAddress?.ToString(),
                Created = DateTime.UtcNow,
                Status = ContactUsRequestStatus.None
            });
        return Task.CompletedTask;
    }

    /// <summary>Newest first; admins only.</summary>
    public Task<RangeResponse<ContactRequest>> List(ContactRequestRangeRequest request)
    {
        session.RequireAdmin();
        lock (store.Lock)
            return Task.FromResult(store.ContactRequests.Where(e => request.Status is null || e.Status == request.Status)
                .OrderByDescending(e => e.Id).Page(request));
    }

    public Task ChangeIsProcessed(int id, bool isProcessed)
    {
        session.RequireAdmin();
        lock (store.Lock)
        {
            var request = store.ContactRequests.FirstOrDefault(e => e.Id == id) ?? throw Session.Refuse("Contact request not found");
            request.Status = isProcessed ? ContactUsRequestStatus.Processed : ContactUsRequestStatus.None;
        }
        return Task.CompletedTask;
    }
}

/// <summary>Anyone reads the entries; only admins change them.</summary>
public class SiteDynamicMetaService(Store store, Session session, IHttpContextAccessor http) : ISiteDynamicMetaService
{
    public Task<List<SiteDynamicMeta>> GetAllAsync()
    {
        lock (store.Lock)
            return Task.FromResult(store.SiteMetas.Select(e => e.Clone()).ToList());
    }

    /// <summary>Id 0 adds a new entry; any other replaces the entry with that id.</summary>
    public Task AddOrUpdate(SiteDynamicMeta meta)
    {
        session.RequireAdmin();
        var copy = meta.Clone();
        copy.Domain = string.IsNullOrWhiteSpace(copy.Domain) ? null : copy.Domain.Trim().ToLowerInvariant();
        lock (store.Lock)
        {
            if (copy.Id == 0)
            {
                copy.Id = store.NextId();
                store.SiteMetas.Add(copy);
            }
            else
            {
                var index = store.SiteMetas.FindIndex(e => e.Id == copy.Id);
                store.SiteMetas[index >= 0 ? index : throw Session.Refuse("Meta entry not found")] = copy;
            }
        }
        return Task.CompletedTask;
    }

    public Task Remove(int id)
    {
        session.RequireAdmin();
        lock (store.Lock)
            if (store.SiteMetas.RemoveAll(e => e.Id == id) == 0)
                throw Session.Refuse("Meta entry not found");
        return Task.CompletedTask;
    }

    /// <summary>The domains an entry may name: the one this request came to and those entries name already.</summary>
    public Task<string[]> GetDomains()
    {
        var host = http.HttpContext?.Request.Host.Host;
        lock (store.Lock)
            return Task.FromResult(new[] { host }.Concat(store.SiteMetas.Select(e => e.Domain))
                .Where(e => !string.IsNullOrEmpty(e)).Select(e => e!.ToLowerInvariant()).Distinct().ToArray());
    }
}
