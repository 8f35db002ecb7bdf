/*
 * Persists the audit queue state as indented JSON in a single file and reads it back. The
 * constructor fixes the file path once and creates its folder. Each save overwrites the whole
 * file. Loading never fails on a missing, empty-valued or malformed file: each of these cases
 * yields an empty state with both lists empty. Read errors other than bad JSON still propagate to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Text.Json;
using Garvelin.Audit.Client.NetStandard.State;
using Garvelin.Audit.Contracts.Models;

namespace Garvelin.Audit.Client.NetStandard.Implementations;

public class JsonFileAuditStore : IPersistentAuditStore
{
    private readonly AuditClientOptions _options;
    private readonly string _auditStoreFilePath;

    public JsonFileAuditStore(AuditClientOptions options)
    {
        _options = options;
        // An empty or null BaseAuditDirectory falls back to a "Garvelin" folder under the user's
        // application data folder.
        var basePath = string.IsNullOrEmpty(options.BaseAuditDirectory) 
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Garvelin")
            : options.BaseAuditDirectory;
        // With BaseAuditDirectory "C:\data" the result is "C:\data\audit\audit_queue.json".
        _auditStoreFilePath = Path.Combine(basePath, "audit", "audit_queue.json");
        options?.LogInformation($"Using audit store file path: \"{_auditStoreFilePath}\"");
        // The folder is created up front so that a later File.WriteAllText does not fail on a
        // missing directory.
        EnsureDirectoryExists(Path.GetDirectoryName(_auditStoreFilePath));
    }

    public Task PersistAuditQueueState(AuditQueueState auditState)
    {
        // The synchronous serialize and write run on a thread pool thread. The rethrow after
        // logging makes the returned task fault, so callers awaiting it still see the error.
        return Task.Run((() =>
        {
            try {
                var serialized = JsonSerializer.Serialize(auditState, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(_auditStoreFilePath, serialized);
            }
            catch (Exception ex) {
                _options.LogError(ex, "Error persisting audit queue state");
                throw;
            }
        }));
    }

    public async Task<AuditQueueState> LoadAuditQueueState()
    {
        // A missing file is an ordinary first run, so an empty state is returned instead of an
        // error.
        if (!File.Exists(_auditStoreFilePath))
        {
            _options.LogInformation($"Audit store file not found at \"{_auditStoreFilePath}\"");
            return new AuditQueueState(new List<CreateAuditEntryRequest>(), new List<CreateAuditEventRequest>());
        }

        string serialized;
        // Errors opening or reading the file are not caught here and reach the caller.
        using (var reader = File.OpenText(_auditStoreFilePath))
        {
            serialized = await reader.ReadToEndAsync();
        }

        AuditQueueState? deserialized = null;
        try
        {
            // Deserialize returns null for a JSON literal null, and the null check below handles
            // that case as well as a parse error.
            deserialized = JsonSerializer.Deserialize<AuditQueueState>(serialized);
        }
        catch (Exception ex)
        {
            _options.LogError(ex, "Error loading audit queue state; json in incorrect format");
        }
        if (deserialized == null)
        {
            return new AuditQueueState(new List<CreateAuditEntryRequest>(), new List<CreateAuditEventRequest>());
        }
        return deserialized;
    }

    private void EnsureDirectoryExists(string? directoryPath)
    {
        if (Directory.Exists(directoryPath))
        {
            return;
        }
        _options.LogInformation($"Creating directory \"{directoryPath}\"");
        // CreateDirectory also creates any missing parent folders.
        Directory.CreateDirectory(directoryPath);
    }
}
