# Stands in for Windows' Storage module, which Linux lacks: a disc image is "mounted" by extracting
# its files with xorriso into a folder of its own under the temp folder, and that folder stands
# where Windows would give a drive letter.

function Get-DiskImageFolder([string] $ImagePath)
{
    $hash = [System.Security.Cryptography.SHA256]::HashData([System.Text.Encoding]::UTF8.GetBytes([System.IO.Path]::GetFullPath($ImagePath)))
    Join-Path ([System.IO.Path]::GetTempPath()) ("DiskImage-" + [System.Convert]::ToHexString($hash).Substring(0, 16))
}

function Mount-DiskImage([string] $ImagePath)
{
    $image = (Get-Item -LiteralPath $ImagePath -ErrorAction Stop).FullName
    $log = xorriso -assert_volid '*' FAILURE -osirrox on -indev $image -extract / (Get-DiskImageFolder $image) 2>&1
    if ($LASTEXITCODE -ne 0)
    {
        throw "Mount-DiskImage: cannot read $ImagePath`n$($log -join "`n")"
    }
    [pscustomobject]@{ ImagePath = $image }
}

function Get-Volume([Parameter(ValueFromPipeline)] $DiskImage)
{
    process
    {
        [pscustomobject]@{ DriveLetter = Get-DiskImageFolder $DiskImage.ImagePath }
    }
}

function Dismount-DiskImage([string] $ImagePath)
{
    Remove-Item -LiteralPath (Get-DiskImageFolder $ImagePath) -Recurse -Force
}

Export-ModuleMember -Function Mount-DiskImage, Get-Volume, Dismount-DiskImage
