/*
 * Manages backup profiles. It lists them, saves one built from CreateBackupProfileArgs, and
 * deletes, starts or lists the contents of one chosen by ProfileIdArgs. A content listing comes
 * back as one string inside DefaultResponse<string>.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments.SecureBackup;
using Dalrotia.Spotlight.Common.Interface.Response;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IBackupService
    {
        DefaultResponse<IEnumerable<BackupProfile>> GetBackupProfiles();
        DefaultResponse SaveBackupProfile(CreateBackupProfileArgs backupProfile);
        DefaultResponse DeleteBackupProfile(ProfileIdArgs profileId);
        DefaultResponse StartBackup(ProfileIdArgs profileId);
        DefaultResponse<string> ListBackupContent(ListBackupContentArgs listBackupContentArgs);
    }
}
