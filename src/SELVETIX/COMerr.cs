namespace SELVETIX
{
    /// <summary>
    /// Codes stay in declared order, so each value equals its trailing number. Stored as a byte, so
    /// any added codes must keep the numbering continuous.
    /// </summary>
    public enum COMerr : byte
    {
        EZERO,     /* no error */       // 0
        ENOCMD,    /* no command */     // 1
        EINVALCMD, /* not a command */  // 2
        ENOPAR,    /* no parameter */   // 3
        EPERM,     /* no permission */  // 4
        EACCESS,   /* param.aged */     // 5
        ERANGE,    /* out of range */   // 6
        ENOENT,    /* no entry */       // 7
        ENOMEM,    /* out of memory */  // 8
        EBADF,     /* bad pump view */  // 9
        ENOSPC,    /* view is full  */  // 10
        EINVAL     /* Mist. L or M */   // 11
    }
}
