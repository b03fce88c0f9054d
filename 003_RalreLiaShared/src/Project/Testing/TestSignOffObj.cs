using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Testing
{
    /// <summary>
    /// A test sign-off to create or update: the type, the item tested, the tester (ContactId) and
    /// any further contacts, and the device it was tested on.
    /// </summary>
    public class TestSignOffObj
    {
        public int TestResultId { get; set; }
        public int TestTypeId { get; set; }
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public int ContactId { get; set; }
        public List<int> ContactIds { get; set; } = new List<int>();
        public bool IsModuleDevice { get; set; }
        public int? ModuleDeviceId { get; set; }
        public string ManualDeviceName { get; set; }
        public List<int> BlueprintIds { get; set; } = new List<int>();
        public DateTime? TestWindowStart { get; set; }
        public DateTime? TestWindowEnd { get; set; }
    }
}
