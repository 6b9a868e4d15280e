/// <summary>
/// Download is 0, the default value; Upload is 1.
/// </summary>
internal enum TransferDirection
{
	Download,
	Upload
}
