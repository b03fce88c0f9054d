/*
 * Holds an attachment's path, name and byte size, plus a warning state that a bound view can show.
 * Assigning FilePath first raises its own change notice and then runs CheckFile. CheckFile clears
 * the old warning and size, reads the file's details from disk and stops at the first check that
 * fails, setting IsWarning and a message. Each settable property raises PropertyChanged under its
 * own name through OnPropertyChanged.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Project.Common
{
    public class AttachmentsFilePath : INotifyPropertyChanged
    {
        private string _filePath;
        private string _fileName;
        private long _fileSize;

        public string FilePath
        {
            get => _filePath;
            set
            {
                // The path is stored and announced before CheckFile runs, so listeners see the new
                // path first and then the name, size and warning updates that it triggers.
                _filePath = value;
                OnPropertyChanged();
                CheckFile();
            }
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged();
            }
        }
        public long FileSize
        {
            get => _fileSize;
            set
            {
                _fileSize = value;
                OnPropertyChanged();
            }

        }

        /// <summary>
        /// Integer division truncates the value: 1,048,576 bytes gives "1024KB", 1,048,577 bytes
        /// gives "1MB", and anything under 1,024 bytes shows "0KB".
        /// </summary>
        public string FileSizeKb
        {
            get
            {
                if (FileSize <= 1048576)
                {
                    return $"{FileSize / 1024}KB";
                }

                return $"{FileSize / 1048576}MB";
            }
        }

        private string _warningMessage;

        public string WarningMessage
        {
            get => _warningMessage;
            set
            {
                _warningMessage = value;
                OnPropertyChanged();
            }
        }

        private bool _isWarning;

        public bool IsWarning
        {
            get => _isWarning;
            set
            {
                _isWarning = value;
                OnPropertyChanged();
            }
        }

        private int _completion;

        public int Completion
        {
            get => _completion;
            set
            {
                _completion = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Returns true only when every check passes. It can also be called directly to recheck the
        /// current path.
        /// </summary>
        public bool CheckFile()
        {
            // Resetting first keeps a file that now passes from carrying an earlier warning or
            // size.
            IsWarning = false;
            WarningMessage = "";
            FileSize = 0;
            if (string.IsNullOrEmpty(_filePath))
            {
                IsWarning = true;
                WarningMessage = "Error: File path is empty";
                return false;
            }

            var fi = new FileInfo(FilePath);
            // The name is set before the existence check, so it is shown even for a missing file.
            FileName = fi.Name;
            if (!fi.Exists)
            {
                IsWarning = true;
                WarningMessage = "Error: File does not exist";
                return false;
            }
            // The size is recorded before the lock and size checks, so it stays visible when
            // either of them fails.
            FileSize = fi.Length;
            
            if (FileHelper.FileIsLocked(_filePath, FileAccess.Read))
            {
                IsWarning = true;
                WarningMessage = "Error: File is open in another application";
                return false;
            }
            if (FileSize == 0)
            {
                IsWarning = true;
                WarningMessage = "Error: File is 0 Bytes";
                return false;
            }

            if (FileSize > 1700000000) // 1.7 GB
            {
                IsWarning = true;
                WarningMessage = "Error: File is too large, Max 1.5GB";
                return false;
            }

            return true;
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
