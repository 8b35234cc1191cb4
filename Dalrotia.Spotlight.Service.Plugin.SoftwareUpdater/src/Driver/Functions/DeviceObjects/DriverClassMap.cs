/*
 * Builds a lookup from device setup class GUID strings to readable class names, so a device can be
 * labelled by its class GUID. Constructing a DriverClassMap runs Initialize, which fills
 * GuidDictionary once with a fixed set of entries; callers then index the dictionary with a GUID
 * string. Every key is upper-cased when stored and the dictionary compares keys exactly, so a
 * lookup hits only when the caller's string has that same upper-case form, without braces.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Driver.Functions.DeviceObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Each instance owns its own dictionary and nothing is shared between instances, so building
    /// several maps repeats the work of filling the table.
    /// </summary>
    public class DriverClassMap
    {
        #region Public Constructors

        /// <summary>
        /// This is the only constructor, so every DriverClassMap starts with the full table.
        /// </summary>
        public DriverClassMap()
        {
            // Runs before the constructor returns, so GuidDictionary is never null on a freshly
            // built map unless a caller later assigns null through the public setter.
            this.Initialize();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Keys are upper-case GUID strings in the hyphenated form without braces, and the default
        /// string comparer is case-sensitive and ordinal, so normalise a GUID before lookup. For
        /// example, the Display Adapters key is stored as 4D36E968-E325-11CE-BFC1-08002BE10318:
        /// indexing with the lowercase form throws KeyNotFoundException and TryGetValue returns
        /// false, while Guid.ToString("D").ToUpper() on the same GUID hits. Because the setter is
        /// public, a caller can swap in a different dictionary, including one with another
        /// comparer.
        /// </summary>
        public Dictionary<string, string> GuidDictionary { get; set; }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Builds a new dictionary with a collection initializer, which calls Add for each entry,
        /// so two entries whose keys match after upper-casing would throw ArgumentException here
        /// and make the constructor fail. Upper-casing happens at run time, so keys in the table
        /// may be written in any letter case. Assigning the property replaces any earlier
        /// dictionary rather than merging into it.
        /// </summary>
        private void Initialize()
        {
            //Create and populate the GUID to Device map (will be used to identify the type of device when populating the model

            this.GuidDictionary = new Dictionary<string, string>()
            {
                //SOURCE: http://msdn.microsoft.com/en-us/library/windows/hardware/ff553426%28v=vs.85%29.aspx
                { "72631e54-78a4-11d0-bcf7-00aa00b7b32a".ToUpper(), "Battery Devices"},
                { "53D29EF7-377C-4D14-864B-EB3A85769359".ToUpper(), "Biometric Device"},
                { "e0cbf06c-cd8b-4647-bb8a-263b43f0f974".ToUpper(), "Bluetooth Devices"},
                { "4d36e965-e325-11ce-bfc1-08002be10318".ToUpper(), "CD-ROM Drives"},
                { "4d36e967-e325-11ce-bfc1-08002be10318".ToUpper(), "Disk Drives"},
                { "4d36e968-e325-11ce-bfc1-08002be10318".ToUpper(), "Display Adapters"},
                { "4d36e969-e325-11ce-bfc1-08002be10318".ToUpper(), "Floppy Disk Controllers"},
                { "4d36e980-e325-11ce-bfc1-08002be10318".ToUpper(), "Floppy Disk Drives"},
                { "6bdd1fc3-810f-11d0-bec7-08002be2092f".ToUpper(), "Global Positioning System/Global Navigation Satellite System"},
                { "4d36e96a-e325-11ce-bfc1-08002be10318".ToUpper(), "Hard Disk Controllers"},
                { "745a17a0-74d3-11d0-b6fe-00a0c90f57da".ToUpper(), "Human Interface Devices (HID)"},
                { "48721b56-6795-11d2-b1a8-0080c72e74a2".ToUpper(), "IEEE 1284.4 Devices"},
                { "49ce6ac8-6f86-11d2-b1e5-0080c72e74a2".ToUpper(), "IEEE 1284.4 Print Functions"},
                { "7ebefbc0-3200-11d2-b4c2-00a0C9697d07".ToUpper(), "IEEE 1394 Devices That Support the 61883 Protocol"},
                { "c06ff265-ae09-48f0-812c-16753d7cba83".ToUpper(), "IEEE 1394 Devices That Support the AVC Protocol"},
                { "d48179be-ec20-11d1-b6b8-00c04fa372a7".ToUpper(), "IEEE 1394 Devices That Support the SBP2 Protocol"},
                { "6bdd1fc1-810f-11d0-bec7-08002be2092f".ToUpper(), "IEEE 1394 Host Bus Controller"},
                { "6bdd1fc6-810f-11d0-bec7-08002be2092f".ToUpper(), "Imaging Device"},
                { "6bdd1fc5-810f-11d0-bec7-08002be2092f".ToUpper(), "IrDA Devices"},
                { "4d36e96b-e325-11ce-bfc1-08002be10318".ToUpper(), "Keyboard"},
                { "ce5939ae-ebde-11d0-b181-0000f8753ec4".ToUpper(), "Media Changers"},
                { "4d36e970-e325-11ce-bfc1-08002be10318".ToUpper(), "Memory Technology Driver"},
                { "4d36e96d-e325-11ce-bfc1-08002be10318".ToUpper(), "Modem"},
                { "4d36e96e-e325-11ce-bfc1-08002be10318".ToUpper(), "Monitor"},
                { "4d36e96f-e325-11ce-bfc1-08002be10318".ToUpper(), "Mouse"},
                { "4d36e971-e325-11ce-bfc1-08002be10318".ToUpper(), "Multifunction Devices"},
                { "4d36e96c-e325-11ce-bfc1-08002be10318".ToUpper(), "Multimedia"},
                { "50906cb8-ba12-11d1-bf5d-0000f805f530".ToUpper(), "Multiport Serial Adapters"},
                { "4d36e972-e325-11ce-bfc1-08002be10318".ToUpper(), "Network Adapter"},
                { "4d36e973-e325-11ce-bfc1-08002be10318".ToUpper(), "Network Client"},
                { "4d36e974-e325-11ce-bfc1-08002be10318".ToUpper(), "Network Service"},
                { "4d36e975-e325-11ce-bfc1-08002be10318".ToUpper(), "Network Transport"},
                { "268c95a1-edfe-11d3-95c3-0010dc4050a5".ToUpper(), "PCI SSL Accelerator"},
                { "4d36e977-e325-11ce-bfc1-08002be10318".ToUpper(), "PCMCIA Adapters"},
                { "4d36e978-e325-11ce-bfc1-08002be10318".ToUpper(), "Ports (COM & LPT ports)"},
                { "4d36e979-e325-11ce-bfc1-08002be10318".ToUpper(), "Printers"},
                { "4658ee7e-f050-11d1-b6bd-00c04fa372a7".ToUpper(), "Printers, Bus-specific class drivers"},
                { "50127dc3-0f36-415e-a6cc-4cb3be910b65".ToUpper(), "Processors"},
                { "4d36e97b-e325-11ce-bfc1-08002be10318".ToUpper(), "SCSI and RAID Controllers"},
                { "5175d334-c371-4806-b3ba-71fd53c9258d".ToUpper(), "Sensors"},
                { "50dd5230-ba8a-11d1-bf5d-0000f805f530".ToUpper(), "Smart Card Readers"},
                { "71a27cdd-812a-11d0-bec7-08002be2092f".ToUpper(), "Storage Volumes"},
                { "4d36e97d-e325-11ce-bfc1-08002be10318".ToUpper(), "System Devices"},
                { "6d807884-7d21-11cf-801c-08002be10318".ToUpper(), "Tape Drives"},
                { "88BAE032-5A81-49f0-BC3D-A4FF138216D6".ToUpper(), "USB Device"},
                { "25dbce51-6c8f-4a72-8a6d-b54c2b4fc835".ToUpper(), "Windows CE USB ActiveSync Devices"},
                { "eec5ad98-8080-425f-922a-dabf3de3f69a".ToUpper(), "Windows Portable Devices (WPD)"},
                { "997b5d8d-c442-4f2e-baf3-9c8e671e9e21".ToUpper(), "Windows SideShow"},

                //SOURCE (no ref for the GUID)
                { "4d36e964-e325-11ce-bfc1-08002be10318".ToUpper(), "Adapter"},
                { "d45b1c18-c8fa-11d1-9f77-0000f805f530".ToUpper(), "APM"},
                { "4d36e966-e325-11ce-bfc1-08002be10318".ToUpper(), "Computer"},
                { "6bdd1fc2-810f-11d0-bec7-08002be2092f".ToUpper(), "Decoders"},
                { "66f250d6-7801-4a64-b139-eea80a450b24".ToUpper(), "Host-side IEEE 1394 Kernel Debugger Support"},
                { "c459df55-db08-11d1-b009-00a0c9081ff6".ToUpper(), "IEEE 1394 IP Network Enumerator"},
                { "4d36e976-e325-11ce-bfc1-08002be10318".ToUpper(), "No driver"},
                { "8ecc055d-047f-11d1-a537-0000f8753ed1".ToUpper(), "Non-Plug and Play Drivers"},
                { "4d36e97e-e325-11ce-bfc1-08002be10318".ToUpper(), "Other Devices"},
                { "4d36e97a-e325-11ce-bfc1-08002be10318".ToUpper(), "Printer Upgrade"},
                { "4d36e97c-e325-11ce-bfc1-08002be10318".ToUpper(), "Sound"},
                { "533c5b84-ec70-11d2-9505-00c04F79deaf".ToUpper(), "Storage Volume Snapshots"},
                { "36fc9e60-c465-11cf-8056-444553540000".ToUpper(), "USB Bus Devices (hubs and host controllers)"},
                { "1ED2BBF9-11F0-4084-B21F-AD83A8E6DCDC".ToUpper(), "Printer Queues"},
                { "D94EE5D8-D189-4994-83D2-F68D7D41B0E6".ToUpper(), "Security Devices"},
                { "C166523C-FE0C-4A94-A586-F1A80CFBBF3E".ToUpper(), "Audio Input And Outputs"}
            };
        }

        #endregion Private Methods
    }
}
